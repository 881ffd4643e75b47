// Stand-in for the report batch program that RSTranslator starts (-batchfilepath): writes the
// arguments it got, one a line, to ReportBatch.args.txt in the current folder and exits 0.
using System.IO;

namespace ReportBatch
{
    static class Program
    {
        static int Main(string[] args)
        {
            File.WriteAllLines("ReportBatch.args.txt", args);
            return 0;
        }
    }
}
