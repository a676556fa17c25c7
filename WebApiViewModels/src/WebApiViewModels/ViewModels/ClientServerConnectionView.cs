namespace WebApiViewModels.ViewModels
{
    /// <summary>
    /// The payroll and common database login details of one configured database, posted to the
    /// authorisation database by the configuration save (the view of
    /// AuthorizationLib.Models.ClientServerConnection).
    /// </summary>
    public class ClientServerConnectionView
    {
        public string PayrollDbServerName { get; set; }
        public string PayrollDbName { get; set; }
        public string PayrollDbUserName { get; set; }
        public string PayrollDbPassword { get; set; }
        public string CommonDbServerName { get; set; }
        public string CommonDbName { get; set; }
        public string CommonDbUserName { get; set; }
        public string CommonDbPassword { get; set; }
        public string ApiKey { get; set; }
        public bool? BypassSignalR { get; set; }
    }
}
