/*
 * Builds a throwaway SFTP server for the tests. A temp folder gets a home folder and two ed25519
 * key pairs, a free port is found, an sshd_config is written and sshd is started. The constructor
 * then polls the port until it accepts a connection, and Dispose kills the sshd process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// Starts OpenSSH's sshd (Debian's openssh-server) on a free loopback port, with a host key and
    /// config of its own. It lets in the user running the tests with a key made here (never with a
    /// password), and every sftp session starts in Folder.
    /// </summary>
    public sealed class SftpServer : IDisposable
    {
        private readonly Process process;

        public SftpServer()
        {
            var folder = TestEnvironment.NewFolder();
            Folder = Path.Combine(folder, "home");
            Directory.CreateDirectory(Folder);
            Directory.CreateDirectory("/run/sshd");
            KeyPath = Path.Combine(folder, "user_key");
            MakeKey(Path.Combine(folder, "host_key"));
            MakeKey(KeyPath);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding to port 0 lets the system pick a free port, and the listener is stopped
            // again so sshd can bind that port.
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var config = Path.Combine(folder, "sshd_config");
            // The user key's .pub file serves as the authorized keys file, and internal-sftp with
            // -d puts every session in Folder. StrictModes no stops sshd from checking the temp
            // folders' permissions.
            File.WriteAllText(config, string.Join("\n",
                "ListenAddress 127.0.0.1",
                "Port " + Port,
                "HostKey " + Path.Combine(folder, "host_key"),
                "PidFile none",
                "UsePAM no",
                "StrictModes no",
                "PermitRootLogin prohibit-password",
                "AuthorizedKeysFile " + KeyPath + ".pub",
                "Subsystem sftp internal-sftp",
                "ForceCommand internal-sftp -d " + Folder) + "\n");
            // -D keeps sshd in the foreground, so this Process is the server itself and Kill in
            // Dispose stops it; -E sends its log to sshd.log.
            process = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", "-D -f " + config + " -E " + Path.Combine(folder, "sshd.log")) { UseShellExecute = false });

            // Up to 100 failed tries are caught, with a 100 ms sleep after each, which is about
            // ten seconds. The next SocketException escapes the constructor.
            for (var tries = 0; ; tries++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port)) break;
                }
                catch (SocketException) when (tries < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public int Port { get; }
        public string Folder { get; }
        public string KeyPath { get; }
        public string UserName => Environment.UserName;

        private static void MakeKey(string path)
        {
            // -N "" gives the key an empty passphrase, and waiting for exit makes sure both key
            // files exist before sshd_config names them.
            using (var keygen = Process.Start(new ProcessStartInfo("ssh-keygen", "-q -t ed25519 -N \"\" -f " + path) { UseShellExecute = false }))
            {
                keygen.WaitForExit();
            }
        }

        public void Dispose()
        {
            process.Kill();
            process.Dispose();
        }
    }
}
