using System;
using System.IO;
using Renci.SshNet;
using Renci.SshNet.Sftp;

namespace PrinoVia
{
    /// <summary>
    /// Wraps SSH.NET's SftpClient for the batch flow, as Ftp wraps FtpWebRequest. Each call opens
    /// its own connection with the server, port and credentials given to the constructor; port 0
    /// means the SFTP default, 22. Sub-folders are neither listed, sent nor removed.
    /// </summary>
    public class SftpRenci
    {
        private string sftpHost;
        private int sftpPort;
        private string sftpUserName;
        private string sftpPassword;

        public SftpRenci(string host, int port, string userName, string password)
        {
            sftpHost = host;
            sftpPort = port;
            sftpUserName = userName;
            sftpPassword = password;
        }

        private SftpClient Connect()
        {
            SftpClient client = new SftpClient(sftpHost, sftpPort == 0 ? 22 : sftpPort, sftpUserName, sftpPassword);
            client.Connect();
            return client;
        }

        /// <summary>
        /// Deletes every file in remoteDir.
        /// </summary>
        public void DeleteFiles(string remoteDir)
        {
            using (SftpClient client = Connect())
            {
                foreach (ISftpFile file in client.ListDirectory(remoteDir))
                {
                    if (!file.IsDirectory)
                    {
                        client.DeleteFile(file.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Downloads every file in from into the local folder to; the remote files stay.
        /// </summary>
        public void Get(string from, string to)
        {
            using (SftpClient client = Connect())
            {
                foreach (ISftpFile file in client.ListDirectory(from))
                {
                    if (!file.IsDirectory)
                    {
                        using (FileStream writeStream = new FileStream(Path.Combine(to, file.Name), FileMode.Create))
                        {
                            client.DownloadFile(file.FullName, writeStream);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends each file, under its own name, into the remote folder to, in the order given.
        /// </summary>
        public void Put(string[] files, string to)
        {
            using (SftpClient client = Connect())
            {
                foreach (string file in files)
                {
                    using (FileStream readStream = File.OpenRead(file))
                    {
                        client.UploadFile(readStream, to.TrimEnd('/') + "/" + Path.GetFileName(file));
                    }
                }
            }
        }

        public void Put(string file, string to)
        {
            Put(new string[] { file }, to);
        }

        public bool FileExists(string path)
        {
            using (SftpClient client = Connect())
            {
                return client.Exists(path);
            }
        }
    }
}
