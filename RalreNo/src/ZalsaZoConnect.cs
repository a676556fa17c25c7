/*
 * Wraps WinSCP to run single SFTP operations against the server described by a ZalsaZoSftpContext.
 * The constructor turns the context into SessionOptions once. Each remote method then opens its
 * own Session from those options, makes one call and disposes the session on return, so no
 * connection is kept between calls. SftpAccessTest instead builds its options afresh from the
 * context. Upload, download and removal results are handed back unchecked, so callers must inspect
 * or Check them.
 */
using System;
using System.IO;
using WinSCP;

namespace RalreNo
{
    public class ZalsaZoConnect : IZalsaZoConnect
    {
        /// <summary>
        /// Read later by SftpAccessTest and by the outgoing-folder listing.
        /// </summary>
        private ZalsaZoSftpContext sftpContext;
        /// <summary>
        /// Shared by every remote method except SftpAccessTest.
        /// </summary>
        private SessionOptions sessionOptions;
        public  ZalsaZoConnect(ZalsaZoSftpContext sftpContext)
        {
            this.sftpContext = sftpContext; //LOCAL
            // Must run here because the remote methods open their sessions from the options built
            // by this call.
            createSessionOptions(sftpContext);
        }
        /// <summary>
        /// Public, so a later call with another context changes the options for later operations,
        /// while sftpContext still holds the context given to the constructor.
        /// </summary>
        public void createSessionOptions(ZalsaZoSftpContext sftpContext) //LOCAL
        {
            sessionOptions = new SessionOptions()
            {
                Protocol = Protocol.Sftp,
                HostName = sftpContext.URL,
                UserName = sftpContext.Username,
                Password = sftpContext.Password,
                PortNumber = sftpContext.Port,
                GiveUpSecurityAndAcceptAnySshHostKey = true
            };
            // A non-empty key file path adds key authentication; the password from the initializer
            // stays set in both branches.
            if (!(string.IsNullOrEmpty(sftpContext.SSHFileLocation))) sessionOptions.SshPrivateKeyPath = sftpContext.SSHFileLocation;
            else sessionOptions.Password = sftpContext.Password;
        }
        // Tests that a session opens with the context's settings.
        public string SftpAccessTest()
        {
            // Stays empty unless an exception is caught, and that is how success is decided at the
            // end.
            string errorMessage = string.Empty;

            SessionOptions sessionOptions = new SessionOptions()
            {
                Protocol = Protocol.Sftp,
                HostName = sftpContext.URL,
                UserName = sftpContext.Username,
                Password = sftpContext.Password,
                PortNumber = sftpContext.Port,
                GiveUpSecurityAndAcceptAnySshHostKey = true
            };
            if (!(string.IsNullOrEmpty(sftpContext.SSHFileLocation))) sessionOptions.SshPrivateKeyPath = sftpContext.SSHFileLocation;
            else sessionOptions.Password = sftpContext.Password;

            try
            {
                using (Session session = new Session())
                {
                    // Open throws if the host, port or credentials are rejected, and the catch
                    // below turns that into the returned text.
                    session.Open(sessionOptions);

                    TransferOptions transferOptions = new TransferOptions
                    {
                        TransferMode = TransferMode.Binary,
                        FilePermissions = null,
                        OverwriteMode = OverwriteMode.Overwrite,
                        PreserveTimestamp = false
                    };
                    //Create temporary file for sftp testing
                    string testLocalPath = @".\test.txt";
                    // The local probe file goes in the process's current directory, is written
                    // only when missing and is left in place afterwards.
                    if (!File.Exists(testLocalPath))
                    {
                        // Create a file to write to.
                        using (StreamWriter sw = File.CreateText(testLocalPath))
                        {
                            sw.WriteLine("SFTP Permission Test");
                        }
                    }
                    //writing local txt file into sftp server -  ("./" -> root directory of the server)
                    TransferOperationResult transferResult = session.PutFiles(@".\test.txt", "./", false, transferOptions);

                    //delete created text file on server
                    RemovalOperationResult removeFilesResult = session.RemoveFiles("./test.txt");

                    // Check throws on the first failed result, so a failed upload is reported
                    // ahead of a failed removal.
                    transferResult.Check();
                    removeFilesResult.Check();
                }
            }
            catch (Exception ex)
            {
                // Adds a sample host:port form after the failure text because the context takes
                // the port from the part after ':' in its URL.
                errorMessage = ex.Message + "\nSample URL: sftp.provider.example:22 (Port number must be specified correctly)";
            }

            if (errorMessage == string.Empty) return ("Connection tested successfully!");
            else return errorMessage;
        }

        // Uploads one file.
public TransferOperationResult uploadFile(string sourcePath, string targetPath)
        {
            using (Session session = new Session())
            {
                session.Open(sessionOptions);
                TransferOptions transferOptions = new TransferOptions
                {
                    TransferMode = TransferMode.Binary,
                    FilePermissions = null,
                    OverwriteMode = OverwriteMode.Overwrite,
                    PreserveTimestamp = false
                };
                
                // The remove flag is false, so the local source is kept, and the overwrite mode
                // replaces an existing remote file.
                return session.PutFiles(sourcePath, targetPath, false, transferOptions); //put files using copy option set to false
            }

        }

        // Lists a remote folder.
        public RemoteDirectoryInfo getAllFileList(string path)
        {
            using (Session session = new Session())
            {
                session.Open(sessionOptions);          
                return session.ListDirectory(path); //ex. path = "out/" where root is ./root/

            }
        }
        /// <summary>
        /// Returns [Name, FullName] pairs for entries in the context's OutgoingFolder whose
        /// lower-cased full path contains ".xml" anywhere. For example, "/out/a.XML" and
        /// "/out/a.xml.bak" both match. An empty list means nothing matched.
        /// </summary>
        public System.Collections.Generic.List<string[]> getNewXMLFilePathFromSFTP()
        {
           System.Collections.Generic.List< string[]> filePathsToReturn = new System.Collections.Generic.List<string[]>();
          
            using (Session session = new Session())
            {
                session.Open(sessionOptions);
                
                RemoteDirectoryInfo myDirInfo = session.ListDirectory(sftpContext.OutgoingFolder);

                foreach (WinSCP.RemoteFileInfo fileInfo in myDirInfo.Files)
                {
                    //if its a file and contains '.xml'
                    if (fileInfo.FullName.ToLower().Contains(".xml"))
                    {
                        string[] entry = new string[2];
                        entry[0] = fileInfo.Name;
                        entry[1] = fileInfo.FullName;
                        filePathsToReturn.Add(entry);
                    }
                }
                return filePathsToReturn;
            }
        }        
        // Removes remote files.
        public RemovalOperationResult removeFiles(string path) 
        {
            using (Session session = new Session())
            {
                session.Open(sessionOptions);
                // WinSCP accepts a file mask here and collects per-file failures in the result
                // instead of throwing them.
                return session.RemoveFiles(path); 

            }
        }

        public void moveFile(string sourcePath, string targetPath)
        {
            using (Session session = new Session())
            {
                session.Open(sessionOptions);
                // The move happens on the server, and nothing is transferred to this machine.
                session.MoveFile(sourcePath, targetPath);
            }
        }
        // Creates a remote folder.
        public bool createDir(string path)
        {
            try
            {
                using (Session session = new Session())
                {
                    session.Open(sessionOptions);
                    // FileExists is true for both files and directories, so an existing path
                    // returns true without creating anything.
                    if (!session.FileExists(path)) //if file doesn't exist, create directory
                    {
                        session.CreateDirectory(path);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, from opening the session to creating the folder, is reported only
                // as false.
                return false;
            }
        }

        public TransferOperationResult getFile(string remotePath, string localPath)
        {
            using (Session session = new Session())
            {
                session.Open(sessionOptions);
                
                // The remove flag is false, so the remote file stays on the server, and the result
                // is returned without Check.
                return session.GetFiles(remotePath, localPath, false); //get files using copy option set to false

            }
        }
        public void removeLocalFile(string path)
        {
            if (File.Exists(path))
            {
                // Only IOException, such as a file locked by another process, is swallowed; other
                // exceptions from Delete reach the caller.
                try
                {
                    File.Delete(path);
                }
                catch (IOException exp)
                {

                }
            }
        }

        /// <summary>
        /// Drops both references, so any later method here reads null for the context or the
        /// options.
        /// </summary>
        public void Dispose()
        {
            if (sftpContext != null) sftpContext = null;
            if (sessionOptions != null) sessionOptions = null;
        }
    }
}
