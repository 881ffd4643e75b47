// The two ways the WinSCP stand-in reaches a server: SFTP over SSH.NET, FTP over FtpWebRequest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;

namespace WinSCP
{
    internal abstract class Remote : IDisposable
    {
        public abstract List<RemoteFileInfo> List(string folder);
        public abstract void Download(string path, Stream output, bool binary);
        public abstract void Upload(Stream input, string path, bool binary);
        public abstract void Delete(string path);
        public virtual void Dispose()
        {
        }

        protected static string Folder(string folder)
        {
            return folder == "" || folder.EndsWith("/") ? folder : folder + "/";
        }
    }

    internal sealed class SftpRemote : Remote
    {
        private readonly SftpClient client;

        /// <summary>As WinSCP, refuses to connect without the host key fingerprint and to a host whose key differs.</summary>
        public SftpRemote(SessionOptions options)
        {
            if (string.IsNullOrEmpty(options.SshHostKeyFingerprint))
            {
                throw new ArgumentException("SessionOptions.SshHostKeyFingerprint or SessionOptions.SshHostKeyPolicy is not set.");
            }
            client = new SftpClient(options.HostName, options.PortNumber == 0 ? 22 : options.PortNumber, options.UserName, options.Password);
            client.HostKeyReceived += (sender, e) => e.CanTrust = Trusted(options.SshHostKeyFingerprint, e);
            client.Connect();
        }

        private static bool Trusted(string fingerprints, HostKeyEventArgs e)
        {
            foreach (string fingerprint in fingerprints.Split(';'))
            {
                string value = fingerprint.Trim().Split(' ').Last();
                if (value.TrimEnd('=') == e.FingerPrintSHA256 || string.Equals(value, e.FingerPrintMD5, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public override List<RemoteFileInfo> List(string folder)
        {
            return client.ListDirectory(folder == "" ? "." : folder)
                .Where(f => f.Name != "." && f.Name != "..")
                .Select(f => new RemoteFileInfo
                {
                    FullName = Folder(folder) + f.Name,
                    Name = f.Name,
                    Length = f.Length,
                    FilePermissions = Permissions(f),
                    LastWriteTime = f.LastWriteTime,
                    IsDirectory = f.IsDirectory
                }).ToList();
        }

        private static string Permissions(ISftpFile f)
        {
            bool[] bits = { f.OwnerCanRead, f.OwnerCanWrite, f.OwnerCanExecute, f.GroupCanRead, f.GroupCanWrite, f.GroupCanExecute,
                f.OthersCanRead, f.OthersCanWrite, f.OthersCanExecute };
            return new string(bits.Select((set, i) => set ? "rwx"[i % 3] : '-').ToArray());
        }

        public override void Download(string path, Stream output, bool binary)
        {
            client.DownloadFile(path, output);
        }

        public override void Upload(Stream input, string path, bool binary)
        {
            client.UploadFile(input, path);
        }

        public override void Delete(string path)
        {
            client.DeleteFile(path);
        }

        public override void Dispose()
        {
            client.Dispose();
        }
    }

    /// <summary>Paths are taken from the folder the login lands in.</summary>
    internal sealed class FtpRemote : Remote
    {
        // A Unix "ls -l" line: type and permissions, links, owner, group, size, date, name.
        private static readonly Regex ListLine = new Regex(@"^([-dl])(\S{9})\S*\s+\d+\s+\S+\s+\S+\s+(\d+)\s+(\w{3}\s+\d{1,2}\s+[\d:]+)\s(.+)$");
        private readonly string root;
        private readonly NetworkCredential credential;

        /// <summary>Logs in at once (asking the working folder), as WinSCP does on Open.</summary>
        public FtpRemote(SessionOptions options)
        {
            root = "ftp://" + options.HostName + ":" + (options.PortNumber == 0 ? 21 : options.PortNumber) + "/";
            credential = new NetworkCredential(options.UserName, options.Password);
            Request("", WebRequestMethods.Ftp.PrintWorkingDirectory, true).GetResponse().Close();
        }

        private FtpWebRequest Request(string path, string method, bool binary)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(root + path.TrimStart('/'));
            request.Credentials = credential;
            request.Method = method;
            request.UseBinary = binary;
            return request;
        }

        public override List<RemoteFileInfo> List(string folder)
        {
            List<RemoteFileInfo> files = new List<RemoteFileInfo>();
            using (WebResponse response = Request(Folder(folder), WebRequestMethods.Ftp.ListDirectoryDetails, true).GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Only Unix "ls -l" lines match. Other listing forms, such as the DOS style
                    // some Windows servers send, are skipped, so those files are missing from the
                    // list. WinSCP also reads those forms.
                    Match match = ListLine.Match(line);
                    if (!match.Success || match.Groups[5].Value == "." || match.Groups[5].Value == "..")
                    {
                        continue;
                    }
                    files.Add(new RemoteFileInfo
                    {
                        FullName = Folder(folder) + match.Groups[5].Value,
                        Name = match.Groups[5].Value,
                        Length = long.Parse(match.Groups[3].Value),
                        FilePermissions = match.Groups[2].Value,
                        LastWriteTime = ListDate(match.Groups[4].Value),
                        IsDirectory = match.Groups[1].Value == "d"
                    });
                }
            }
            return files;
        }

        // "Mar 05 10:12" (this year) or "Mar 05  2023".
        private static DateTime ListDate(string text)
        {
            string[] parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string year = parts[2].Contains(":") ? DateTime.Now.Year + " " + parts[2] : parts[2] + " 00:00";
            return DateTime.ParseExact(parts[0] + " " + parts[1] + " " + year, "MMM d yyyy HH:mm", CultureInfo.InvariantCulture);
        }

        public override void Download(string path, Stream output, bool binary)
        {
            using (WebResponse response = Request(path, WebRequestMethods.Ftp.DownloadFile, binary).GetResponse())
            {
                response.GetResponseStream().CopyTo(output);
            }
        }

        public override void Upload(Stream input, string path, bool binary)
        {
            FtpWebRequest request = Request(path, WebRequestMethods.Ftp.UploadFile, binary);
            using (Stream stream = request.GetRequestStream())
            {
                input.CopyTo(stream);
            }
            request.GetResponse().Close();
        }

        public override void Delete(string path)
        {
            Request(path, WebRequestMethods.Ftp.DeleteFile, true).GetResponse().Close();
        }
    }
}
