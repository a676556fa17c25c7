/*
 * Holds the connection and folder settings that ZalsaZoConnect builds its WinSCP session options
 * from. The constructor splits a host:port string into URL and Port and copies the other arguments
 * into properties. It leaves PollingFrequency unset at 0.
 */
using System.Runtime.Serialization;

namespace RalreNo
{
    /*
     * SFTPContext is the sftp information that need to be supply in order to obtain SFTPConnection
     */
    public class ZalsaZoSftpContext
    {
        public ZalsaZoSftpContext(string sFTPUrl, string sFTPUsername, string sFTPPassword, string sSHFileLocation
        , string sFTPIncomingFolder, string sFTPOutgoingFolder, string sFTPIncomingLeaveFolder
        , string sFTPProxyUrl, string sFTPProxyUsername, string sFTPProxyPassword)
        {
            // For example, "host.example:2222" gives URL "host.example" and Port 2222, and
            // "host.example" keeps the default 22. Any text after a second ':' is ignored.
            string[] url = sFTPUrl.Split(':');
            int port = 22;

            // if port is defined
            if (url.Length > 1)
            {
                // TryParse sets port to 0 when the text is not a number, so "host.example:abc"
                // gives Port 0, not 22.
                int.TryParse(url[1], out port);
            }
            this.URL = url[0];
            this.Port = port;
            this.Username = sFTPUsername;
            this.Password = sFTPPassword;
            this.SSHFileLocation = sSHFileLocation;
            this.IncomingFolder = sFTPIncomingFolder;
            this.OutgoingFolder = sFTPOutgoingFolder;
            this.IncomingLeaveFolder = sFTPIncomingLeaveFolder;
            this.SftpProxyUrl = sFTPProxyUrl;
            // The proxy username and password go into SftpUsername and SftpPassword, separate from
            // the Username and Password that ZalsaZoConnect uses.
            this.SftpUsername = sFTPProxyUsername;
            this.SftpPassword = sFTPProxyPassword;
         }

        [DataMember]
        public string URL { get; set; }
        [DataMember]
        public int Port { get; set; }
        [DataMember]
        public string Username { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public int PollingFrequency { get; set; }
        [DataMember]
        public string IncomingFolder { get; set; }
        [DataMember]
        public string OutgoingFolder { get; set; }
        [DataMember]
        public string IncomingLeaveFolder { get; set; }
        [DataMember]
        public string SftpProxyUrl { get; set; }
        [DataMember]
        public string SftpUsername { get; set; }
        [DataMember]
        public string SftpPassword { get; set; }
        [DataMember]
        public string SSHFileLocation { get; set; }


    }
}
