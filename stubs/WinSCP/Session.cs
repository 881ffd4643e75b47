// Stand-in for the WinSCP .NET assembly (WinSCPnet.dll, which drives winscp.exe): no registry serves
// it and it runs on Windows only. Only the members PrinoVia calls. The work is real: SFTP goes through
// SSH.NET's SftpClient, FTP through FtpWebRequest. Paths take WinSCP's forms: a remote path is a file
// or a folder/mask ("/out/*.csv"), a local target ending in a separator is a folder. Folders are not
// transferred or removed (no recursion). Ascii mode is FTP's TYPE A; over SFTP bytes pass unchanged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace WinSCP
{
    public enum Protocol
    {
        Sftp = 0,
        Ftp = 2
    }

    public enum TransferMode
    {
        Binary = 0,
        Ascii = 1
    }

    public sealed class SessionOptions
    {
        public string HostName { get; set; }
        /// <summary>0 keeps the protocol's default port (22 or 21).</summary>
        public int PortNumber { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public Protocol Protocol { get; set; }
        /// <summary>"ssh-ed25519 255 base64-SHA-256" or "ssh-rsa 2048 xx:xx:..." (MD5); several split by ';'.</summary>
        public string SshHostKeyFingerprint { get; set; }
    }

    public sealed class TransferOptions
    {
        public TransferMode TransferMode { get; set; }
    }

    public sealed class TransferEventArgs
    {
        internal TransferEventArgs(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>The source file's path.</summary>
        public string FileName { get; private set; }
    }

    public sealed class TransferOperationResult
    {
        public List<TransferEventArgs> Transfers { get; } = new List<TransferEventArgs>();
        internal List<Exception> Failures { get; } = new List<Exception>();

        /// <summary>Throws the first failed transfer, if any.</summary>
        public void Check()
        {
            if (Failures.Count > 0)
            {
                throw new InvalidOperationException(Failures[0].Message, Failures[0]);
            }
        }
    }

    public sealed class RemoteFileInfo
    {
        internal string FullName { get; set; }
        public string Name { get; internal set; }
        public long Length { get; internal set; }
        /// <summary>As "rw-r--r--".</summary>
        public string FilePermissions { get; internal set; }
        public DateTime LastWriteTime { get; internal set; }
        public bool IsDirectory { get; internal set; }
    }

    public sealed class RemoteDirectoryInfo
    {
        internal RemoteDirectoryInfo(List<RemoteFileInfo> files)
        {
            Files = files;
        }

        /// <summary>Files and folders, without "." and "..".</summary>
        public List<RemoteFileInfo> Files { get; private set; }
    }

    public sealed class Session : IDisposable
    {
        private Remote remote;

        /// <summary>Connects and logs in; a refused login or an unknown host key throws here.</summary>
        public void Open(SessionOptions sessionOptions)
        {
            remote = sessionOptions.Protocol == Protocol.Ftp ? (Remote)new FtpRemote(sessionOptions) : new SftpRemote(sessionOptions);
        }

        public TransferOperationResult GetFiles(string remotePath, string localPath, bool remove, TransferOptions options)
        {
            TransferOperationResult result = new TransferOperationResult();
            bool binary = options.TransferMode != TransferMode.Ascii;
            bool intoFolder = localPath.EndsWith("/") || localPath.EndsWith("\\") || Directory.Exists(localPath);
            foreach (RemoteFileInfo file in Select(remotePath))
            {
                try
                {
                    using (FileStream stream = File.Create(intoFolder ? Path.Combine(localPath, file.Name) : localPath))
                    {
                        remote.Download(file.FullName, stream, binary);
                    }
                    if (remove)
                    {
                        remote.Delete(file.FullName);
                    }
                    result.Transfers.Add(new TransferEventArgs(file.FullName));
                }
                catch (Exception e)
                {
                    result.Failures.Add(e);
                }
            }
            return result;
        }

        public TransferOperationResult PutFiles(string localPath, string remotePath, bool remove, TransferOptions options)
        {
            TransferOperationResult result = new TransferOperationResult();
            bool binary = options.TransferMode != TransferMode.Ascii;
            string folder = Path.GetDirectoryName(localPath);
            string mask = Path.GetFileName(localPath);
            folder = string.IsNullOrEmpty(folder) ? "." : folder;
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, mask == "" ? "*" : mask) : new string[0];
            if (files.Length == 0 && mask != "" && !IsMask(mask))
            {
                throw new FileNotFoundException("File or folder '" + localPath + "' does not exist.", localPath);
            }
            // A target ending in "/" or in a mask, or naming a remote folder, takes the files by their own names.
            string name = remotePath.Substring(remotePath.LastIndexOf('/') + 1);
            string remoteFolder = null;
            if (name == "" || IsMask(name))
            {
                remoteFolder = remotePath.Substring(0, remotePath.Length - name.Length);
            }
            else if (Find(remotePath)?.IsDirectory == true)
            {
                remoteFolder = remotePath + "/";
            }
            foreach (string file in files)
            {
                try
                {
                    using (FileStream stream = File.OpenRead(file))
                    {
                        remote.Upload(stream, remoteFolder != null ? remoteFolder + Path.GetFileName(file) : remotePath, binary);
                    }
                    if (remove)
                    {
                        File.Delete(file);
                    }
                    result.Transfers.Add(new TransferEventArgs(file));
                }
                catch (Exception e)
                {
                    result.Failures.Add(e);
                }
            }
            return result;
        }

        /// <summary>Removes the file, or the files a mask matches; any failure throws.</summary>
        public void RemoveFiles(string path)
        {
            foreach (RemoteFileInfo file in Select(path))
            {
                remote.Delete(file.FullName);
            }
        }

        public RemoteDirectoryInfo ListDirectory(string path)
        {
            return new RemoteDirectoryInfo(remote.List(path));
        }

        public bool FileExists(string path)
        {
            return Find(path) != null;
        }

        public void Dispose()
        {
            remote?.Dispose();
            remote = null;
        }

        private static bool IsMask(string name)
        {
            return name.IndexOfAny(new[] { '*', '?' }) >= 0;
        }

        private RemoteFileInfo Find(string path)
        {
            string trimmed = path.Length > 1 ? path.TrimEnd('/') : path;
            int slash = trimmed.LastIndexOf('/');
            string name = trimmed.Substring(slash + 1);
            return remote.List(trimmed.Substring(0, slash + 1)).FirstOrDefault(f => f.Name == name);
        }

        /// <summary>The files (not folders) a path or mask names; a plain name that is missing throws.</summary>
        private List<RemoteFileInfo> Select(string path)
        {
            int slash = path.LastIndexOf('/');
            string name = path.Substring(slash + 1);
            Regex mask = new Regex("^" + Regex.Escape(name == "" ? "*" : name).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
            List<RemoteFileInfo> files = remote.List(path.Substring(0, slash + 1)).Where(f => !f.IsDirectory && mask.IsMatch(f.Name)).ToList();
            if (files.Count == 0 && name != "" && !IsMask(name))
            {
                throw new FileNotFoundException("File '" + path + "' not found.", path);
            }
            return files;
        }
    }
}
