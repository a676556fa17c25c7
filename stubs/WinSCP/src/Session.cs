// Stand-in for the WinSCP .NET library (not served by any registry): one SFTP connection, with the
// calls RalreNo makes, carried out by SSH.NET's SftpClient. A remote target or local target
// that ends in a slash is a folder, and the file keeps its own name there.
using System;
using System.Collections.Generic;
using System.IO;
using Renci.SshNet;

namespace WinSCP
{
    public sealed class Session : IDisposable
    {
        private SftpClient client;

        public void Open(SessionOptions sessionOptions)
        {
            var methods = new List<AuthenticationMethod>();
            if (!string.IsNullOrEmpty(sessionOptions.SshPrivateKeyPath))
                methods.Add(new PrivateKeyAuthenticationMethod(sessionOptions.UserName, new PrivateKeyFile(sessionOptions.SshPrivateKeyPath)));
            if (!string.IsNullOrEmpty(sessionOptions.Password))
                methods.Add(new PasswordAuthenticationMethod(sessionOptions.UserName, sessionOptions.Password));

            client = new SftpClient(new ConnectionInfo(sessionOptions.HostName, sessionOptions.PortNumber, sessionOptions.UserName, methods.ToArray()));
            client.HostKeyReceived += (sender, e) => e.CanTrust = sessionOptions.GiveUpSecurityAndAcceptAnySshHostKey;
            client.Connect();
        }

        /// <summary>
        /// Takes one local file, not a file mask as WinSCP does, and always overwrites; of the
        /// options only PreserveTimestamp is used, so TransferMode, FilePermissions and
        /// OverwriteMode are ignored.
        /// </summary>
        public TransferOperationResult PutFiles(string localPath, string remotePath, bool remove = false, TransferOptions options = null)
        {
            options = options ?? new TransferOptions();
            var result = new TransferOperationResult();
            try
            {
                if (remotePath.EndsWith("/")) remotePath += LastPart(localPath);
                using (var stream = File.OpenRead(localPath))
                {
                    client.UploadFile(stream, remotePath, true);
                }
                if (options.PreserveTimestamp) client.SetLastWriteTimeUtc(remotePath, File.GetLastWriteTimeUtc(localPath));
                if (remove) File.Delete(localPath);
            }
            catch (Exception ex)
            {
                result.AddFailure(ex);
            }
            return result;
        }

        public TransferOperationResult GetFiles(string remotePath, string localPath, bool remove = false, TransferOptions options = null)
        {
            options = options ?? new TransferOptions();
            var result = new TransferOperationResult();
            try
            {
                if (localPath.EndsWith("/") || localPath.EndsWith("\\")) localPath += LastPart(remotePath);
                using (var stream = File.Create(localPath))
                {
                    client.DownloadFile(remotePath, stream);
                }
                if (options.PreserveTimestamp) File.SetLastWriteTimeUtc(localPath, client.GetLastWriteTimeUtc(remotePath));
                if (remove) client.DeleteFile(remotePath);
            }
            catch (Exception ex)
            {
                result.AddFailure(ex);
            }
            return result;
        }

        /// <summary>
        /// Deletes one file only, where WinSCP also accepts a file mask.
        /// </summary>
        public RemovalOperationResult RemoveFiles(string path)
        {
            var result = new RemovalOperationResult();
            try
            {
                client.DeleteFile(path);
            }
            catch (Exception ex)
            {
                result.AddFailure(ex);
            }
            return result;
        }

        public void MoveFile(string sourcePath, string targetPath)
        {
            client.RenameFile(sourcePath, targetPath);
        }

        public void CreateDirectory(string path)
        {
            client.CreateDirectory(path);
        }

        public bool FileExists(string path)
        {
            return client.Exists(path);
        }

        public RemoteDirectoryInfo ListDirectory(string path)
        {
            var directoryInfo = new RemoteDirectoryInfo();
            foreach (var file in client.ListDirectory(path))
            {
                directoryInfo.Files.Add(new RemoteFileInfo(file.Name, file.FullName));
            }
            return directoryInfo;
        }

        public void Dispose()
        {
            client?.Dispose();
        }

        // The name after the last slash of either kind, as local paths may use backslashes.
        private static string LastPart(string path)
        {
            return path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }
    }
}
