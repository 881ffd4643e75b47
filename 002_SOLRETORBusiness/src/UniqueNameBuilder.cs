/*
 * Builds names from one static counter shared by all callers.
 */
namespace SOLRETOR.Business
{
	public class UniqueNameBuilder
	{
		#region Utils

		#region BuildUniqueName

		private static int counter = 0;
		public static string BuildUniqueName(string baseName)
		{
			// baseName is ignored; post-increment makes the first result field_0, then field_1.
			return "field_" + (counter++);
		}

		#endregion

		#endregion
	}
}
