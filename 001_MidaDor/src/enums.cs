/*
 * Declares two enums, one for a CSV processing mode and one for a date-time kind.
 */
namespace MidaDor {
	public enum CSVProcessingType {
		ExternalLibraryProcessing,
		OLEDBProcessing
	}

	public enum XDateTimeType {
		Calendar,
		Business
	}
}
