namespace MidaDor
{
	/// <summary>
	/// A class that represents a risk model.
	/// </summary>
	public class RMModel {
		public string model { get; set; }
		public int secCount { get; set; }
		
		/// <summary>
		/// Holds a model name with its security count.
		/// </summary>
		public RMModel(string nm, int cnt)
		{
			this.model = nm;
			this.secCount = cnt;
		}
	}
}
