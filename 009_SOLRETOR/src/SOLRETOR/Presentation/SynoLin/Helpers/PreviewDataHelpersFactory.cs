/*
 * Returns a new preview data helper for the CSV or OLEDB connection type, and throws
 * InvalidOperationException for any other type.
 */
using System;
using SOLRETOR.Presentation.SynoLin.Helpers.PreviewDataHelpers;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    public class PreviewDataHelpersFactory
    {
        /// <summary>
        /// A new helper instance is created on every call; none is cached or shared.
        /// </summary>
        public static BasePreviewDataHelper GetHelperByDBConnectionType(DBConnectionType connectionType)
        {
            switch (connectionType)
            {
                case DBConnectionType.CSV:
                    return new CSVPreviewDataHelper();
                case DBConnectionType.OLEDB:
                    return new OLEDBPreviewDataHelper();
                default:
                    throw new InvalidOperationException("No PreviewDataHelper exist for this DBConnectionType!");
            }
        }
    }
}
