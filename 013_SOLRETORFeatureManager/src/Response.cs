namespace SOLRETOR.FeatureManager
{
	/// <summary>
	/// The parameterless constructor means allowed with an empty message; a denial carries the text
	/// that is shown to the user.
	/// </summary>
	public class Response
	{
		#region Properties

		/// <summary> Gets if the feature is allowed. </summary>
		public bool IsAllowed { get; private set; }

		/// <summary> Gets a message for the given instance. </summary>
		public string Message { get; private set; }

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="Response"/> class.
		/// </summary>
		public Response()
		{
			IsAllowed = true;
			Message = string.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Response"/> class.
		/// </summary>
		/// <param name="isAllowed">if set to <c>true</c> [is allowed].</param>
		/// <param name="message">The message.</param>
		public Response(bool isAllowed, string message)
		{
			IsAllowed = isAllowed;
			Message = message;
		}

		#endregion
	}
}
