/*
 * Holds one override record: instrument key, tag group, operation and list item, plus ordered tag
 * key/value pairs.
 */
namespace MidaDor {
	public struct overridePair {
		public string tagKey	{ get; set; }
		public string tagValue	{ get; set; }
	}

	public class RMLOverride {
		public overridePair[]	overridePairs;
		public string			InstrumentKey	{ get; set; }
		public string			TagGroup		{ get; set; }
		public string			Operation		{ get; set; }
		public string			ListItem		{ get; set; }
	}
}
