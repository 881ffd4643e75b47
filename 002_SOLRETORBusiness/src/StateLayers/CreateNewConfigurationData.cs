/*
 * Holds, unchanged after construction, a data file path and its connection type for setting up a
 * new configuration.
 */
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.StateLayers
{
	public class CreateNewConfigurationData
	{
		public CreateNewConfigurationData(string pathToDataFile, DBConnectionType dataSourceType)
		{
		    this.PathToDataFile = pathToDataFile;
		    this.DataSourceType = dataSourceType;
		}

		public string PathToDataFile { get; private set; }
        public SOLRETOR.Data.Enums.DBConnectionType DataSourceType { get; private set; }
				
	}
}
