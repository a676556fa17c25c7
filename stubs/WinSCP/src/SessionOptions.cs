// Stand-in for the WinSCP .NET library (not served by any registry): how to reach the SFTP
// server. Written from what RalreNo sets; Session hands it to SSH.NET.
namespace WinSCP
{
    public enum Protocol
    {
        Sftp
    }

    public class SessionOptions
    {
        public Protocol Protocol { get; set; }
        public string HostName { get; set; }
        public int PortNumber { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string SshPrivateKeyPath { get; set; }
        // False refuses every host key, as no expected key can be given here.
        public bool GiveUpSecurityAndAcceptAnySshHostKey { get; set; }
    }
}
