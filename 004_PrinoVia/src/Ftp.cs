using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using WinSCP;

namespace PrinoVia
{
    public class Ftp
    {
        /// <summary>
        /// Static, so all Ftp instances share one host and one set of credentials.
        /// </summary>
        private static string ftpHost = "ftp.risk.msci.com";
        private static string ftpUserName = "<FTP_USER_NAME>";
        private static string ftpPassword = "<FTP_PASSWORD>";

        public Ftp(string host, string userName, string password)
        {
            ftpHost = host;
            ftpUserName = userName;
            ftpPassword = password;

        }

        /// <summary>
        /// Keeps whatever host and credentials the static fields currently hold.
        /// </summary>
        public Ftp()
        {
        }
        /// <summary>
        /// Pings the server
        /// </summary>
        public bool Ping()
        {
            bool isActive = false;
            FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create("ftp://" + ftpHost);
            ftpRequest.Credentials = new NetworkCredential(ftpUserName, ftpPassword);
            // PWD serves as a light command: any response means the login was accepted, while any
            // exception is printed and returns false.
            ftpRequest.Method = WebRequestMethods.Ftp.PrintWorkingDirectory;
            try
            {
                FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                ftpResponse.Close();
                isActive = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                isActive = false;
            }
            return isActive;
        }

        /// <summary>
        /// Fetches every name returned by List(from) into the folder named by to. Each file is
        /// copied in 2048-byte chunks until Read returns 0, and an existing local file is
        /// overwritten because of FileMode.Create. An error on any file throws and leaves the files
        /// already fetched in place.
        /// </summary>
        public void Get (string from, string to)
        {
            // Get the object used to communicate with the server.
            string[] files = List(from);
            // Unlike List, this URL puts a "/" between the host and from.
            string ftpFrom = "ftp://" + ftpHost + "/" + from + "/";
            foreach (string file in files)
            {
                // Throws IOException if a listed name would resolve outside the target folder.
                string localFile = LocalPathFor(to, file);
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpFrom + file);
                request.Credentials = new NetworkCredential(ftpUserName, ftpPassword);
                request.Method = WebRequestMethods.Ftp.DownloadFile;

                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                using (FileStream writeStream = new FileStream(localFile, FileMode.Create))
                {

                    long length = response.ContentLength;
                    int bufferSize = 2048;
                    int readCount;
                    byte[] buffer = new byte[2048];

                    readCount = responseStream.Read(buffer, 0, bufferSize);

                    while (readCount > 0)
                    {
                        writeStream.Write(buffer, 0, readCount);
                        readCount = responseStream.Read(buffer, 0, bufferSize);
                    }
                }

                reader.Close();
                response.Close();
            }
        }
         
        /// <summary>
        /// Resolves name under dir, or under the current folder when dir is null or empty, and
        /// rejects results outside it using a case-insensitive prefix check. The trailing separator
        /// keeps "C:\inbox\x" from passing for "C:\in". For example, "C:\in" with "..\x.txt" gives
        /// "C:\x.txt", which lacks the prefix "C:\in\" and throws, while "a.txt" gives
        /// "C:\in\a.txt".
        /// </summary>
        private static string LocalPathFor(string dir, string name)
        {
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "." : dir);
            string target = Path.GetFullPath(Path.Combine(baseDir, name));
            string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            if (!target.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Remote file name resolves outside the local folder: " + name);
            }
            return target;
        }

        /// <summary>
        /// Deletes one remote file; a failure throws from GetResponse, so true is the only value
        /// this ever returns.
        /// </summary>
        public bool Delete(string file)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + ftpHost + "/" + file);
            request.Credentials = new NetworkCredential(ftpUserName, ftpPassword);
            request.Method = WebRequestMethods.Ftp.DeleteFile;

            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            Console.WriteLine(@"Delete status: {0}", response.StatusDescription);
            response.Close();
            return true;
        }

        /// <summary>
        /// Uploads each local file under its own file name into folder to. The contents are read as
        /// text and sent as UTF-8 bytes rather than copied byte for byte, and ContentLength is the
        /// length of that encoding.
        /// </summary>
        public void Put(string[] files, string to)
        {
            string ftpTo = "ftp://" + ftpHost + "/" + to + "/";
            foreach (string file in files)
            {
                string filename = Path.GetFileName(file);
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpTo + filename);
                request.Credentials = new NetworkCredential(ftpUserName, ftpPassword);
                request.Method = WebRequestMethods.Ftp.UploadFile;

                StreamReader sourceStream = new StreamReader(file);
                byte[] fileContents = Encoding.UTF8.GetBytes(sourceStream.ReadToEnd());
                sourceStream.Close();
                request.ContentLength = fileContents.Length;

                Stream requestStream = request.GetRequestStream();
                requestStream.Write(fileContents, 0, fileContents.Length);
                requestStream.Close();

                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                response.Close();
            }
        }

        /// <summary>
        /// Lists remoteDir and deletes each name in turn. The first failure is logged and rethrown
        /// with the folder name, and files deleted before it stay deleted.
        /// </summary>
        public void DeleteFiles(string remoteDir)
        {
            try
            {
                string[] files = this.List(remoteDir);
                foreach (string file in files)
                {
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + ftpHost + remoteDir + "/" + file);
                    request.Credentials = new NetworkCredential(ftpUserName, ftpPassword);
                    request.Method = WebRequestMethods.Ftp.DeleteFile;

                    FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                    Console.WriteLine(@"Delete status: {0}", response.StatusDescription);
                    response.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + ":" + e.Message);
                throw new Exception("Error deleting remote files - " + remoteDir);
            }
        }

        /// <summary>
        /// Returns one name per line of the NLST reply. remoteDir is appended directly after the
        /// host, so it must start with "/".
        /// </summary>
        public string[] List(string remoteDir)
        {
            string ftpDir = "ftp://" + ftpHost + remoteDir + "/";
            List<string> filenames = new List<string>();
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpDir);
            request.Credentials = new NetworkCredential(ftpUserName, ftpPassword);
            request.Method = WebRequestMethods.Ftp.ListDirectory;

            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            StreamReader sr = new StreamReader(response.GetResponseStream());
            while (sr.EndOfStream != true)
            {
                filenames.Add(sr.ReadLine());
            }
            string[] names = filenames.ToArray();

            sr.Close();
            response.Close();

            return names;
        }
    }
}
