/*
 * Collects text in memory and appends it to a file in chunks: every Write or WriteLine goes to a
 * StreamWriter over a MemoryStream, and once the MemoryStream length reaches the threshold the
 * whole buffer is appended to the file and emptied. Flush and Close push the remaining text out,
 * so callers need one of them to get the tail written.
 */
using System.IO;

namespace RSTranslator.Output
{
    public class BufferedFileStreamWriter
    {
        private string fileName;
        private MemoryStream memStream;
        private StreamWriter memoryStreamWriter;
        int flushBufferTreshold;

        public BufferedFileStreamWriter(string fileName, int treshold)
        {
            this.fileName = fileName;
            try
            {
                // Dumps only ever append, so deleting first lets output start from an empty file;
                // any exception from the delete is swallowed and construction goes on.
                File.Delete(fileName);
            }
            catch
            {
            }

            memStream = new MemoryStream();
            memoryStreamWriter = new StreamWriter(memStream);
            flushBufferTreshold = treshold;
        }

        public void Write(string value)
        {
            memoryStreamWriter.Write(value);
            CheckNeedDumpToFileStream();
        }

        public void WriteLine()
        {
            memoryStreamWriter.WriteLine();
            CheckNeedDumpToFileStream();
        }

        public void WriteLine(string value)
        {
            memoryStreamWriter.WriteLine(value);
            CheckNeedDumpToFileStream();
        }

        public void Flush()
        {
            // Flushing the StreamWriter first moves characters still held in its own buffer into
            // the MemoryStream before that is copied out.
            memoryStreamWriter.Flush();
            DumpToFileStream();
        }

        public void Close()
        {
            memoryStreamWriter.Flush();
            DumpToFileStream();
            memoryStreamWriter.Close();
        }

        private void CheckNeedDumpToFileStream()
        {
            if (memStream.Length >= flushBufferTreshold)
            {
                DumpToFileStream();
            }
        }

        private void DumpToFileStream()
        {
            // FileMode.Append creates the file if it is absent and writes at its end; the file is
            // opened and closed on each dump.
            using (FileStream fs = new FileStream(fileName, FileMode.Append))
            {
                memStream.Position = 0;
                memStream.CopyTo(fs);
                memStream.Seek(0, SeekOrigin.Begin);
                // Cutting the length to zero empties the buffer for reuse, so the next threshold
                // check counts from nothing.
                memStream.SetLength(0);
            }
        }
    }
}
