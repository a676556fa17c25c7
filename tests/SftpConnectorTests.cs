/*
 * Runs ZalsaZoConnect against a live sshd from SftpServer. The first test uploads a local XML file
 * into out/, lists it as a new XML file, downloads it back, then creates out/Processed/ and moves
 * the file there, checking the result on the server's disk. The second expects a login with a
 * wrong password to throw.
 */
using System;
using System.IO;
using RalreNo;
using Xunit;

namespace Tests
{
    public class SftpConnectorTests
    {
        private static ZalsaZoSftpContext Context(SftpServer server, string password, string keyPath)
        {
            // Sessions start in server.Folder, so the relative "in/" and "out/" given here map to
            // folders under it.
            return new ZalsaZoSftpContext("127.0.0.1:" + server.Port, server.UserName, password, keyPath, "in/", "out/", "", "", "", "");
        }

        [Fact]
        public void NewXmlFileIsFoundDownloadedAndMovedToProcessed()
        {
            using (var server = new SftpServer())
            {
                Directory.CreateDirectory(Path.Combine(server.Folder, "out"));
                var localFolder = TestEnvironment.NewFolder();
                var employeeFile = Path.Combine(localFolder, "employees.xml");
                File.WriteAllText(employeeFile, "<Employees />");
                // The password is empty and the server's key is passed, because the server only
                // lets this user in with that key.
                var connect = new ZalsaZoConnect(Context(server, "", server.KeyPath));

                Assert.True(connect.uploadFile(employeeFile, "out/employees.xml").IsSuccess);
                // Each entry is read by position: [0] is compared with the file name and [1] is
                // passed on as the remote path.
                var xmlFile = Assert.Single(connect.getNewXMLFilePathFromSFTP());
                Assert.Equal("employees.xml", xmlFile[0]);

                var localFile = Path.Combine(localFolder, "employees_copy.xml");
                Assert.True(connect.getFile(xmlFile[1], localFile).IsSuccess);
                Assert.Equal("<Employees />", File.ReadAllText(localFile));

                Assert.True(connect.createDir("out/Processed/"));
                connect.moveFile(xmlFile[1], "out/Processed/employees_1.xml");

                // Only the Processed folder is left in out, which shows the move took the file
                // away from its old place.
                Assert.Equal(new[] { Path.Combine(server.Folder, "out", "Processed") }, Directory.GetFileSystemEntries(Path.Combine(server.Folder, "out")));
                Assert.Equal("<Employees />", File.ReadAllText(Path.Combine(server.Folder, "out", "Processed", "employees_1.xml")));
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            using (var server = new SftpServer())
            {
                var connect = new ZalsaZoConnect(Context(server, "wrong", ""));

                var error = Assert.ThrowsAny<Exception>(() => connect.getNewXMLFilePathFromSFTP());
                Assert.StartsWith("Permission denied", error.Message);
            }
        }
    }
}
