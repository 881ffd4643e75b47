namespace IxlaBex.Properties
{
    using System.IO;

    /// <summary>
    /// The resources the program names, written by hand (the project's Resources.resx is not in the
    /// tree). Each is a file under Resources/, embedded by the project under its file name; the files
    /// are small samples of the kinds the calls send: a portfolio, positions and a managed query.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// RML portfolio whose positions include one tagged testReal = 1.111.
        /// </summary>
        internal static string portfolio
        {
            get { return new StreamReader(Open("portfolio.xml")).ReadToEnd(); }
        }

        /// <summary>
        /// RML positions for a risk analysis of positions.
        /// </summary>
        internal static string positions
        {
            get { return new StreamReader(Open("positions.xml")).ReadToEnd(); }
        }

        /// <summary>
        /// Managed query asking for the date range of the risk server's data.
        /// </summary>
        internal static byte[] getdaterange
        {
            get
            {
                MemoryStream bytes = new MemoryStream();
                Open("getdaterange.xml").CopyTo(bytes);
                return bytes.ToArray();
            }
        }

        private static Stream Open(string name)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream("IxlaBex.Resources." + name);
        }
    }
}
