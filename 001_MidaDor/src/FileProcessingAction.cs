using System.IO;

namespace MidaDor
{
    /// <summary>
    /// Turns a position log read from rmlSource into CSV text: body gets the records and header
    /// the header line. issueMap, when not null, is the issue map CSV used for enrichment.
    /// </summary>
    public delegate void FileProcessingAction(Stream rmlSource, Stream issueMap, ref string body, ref string header);
}
