namespace WebApiViewModels.ViewModels
{
    /// <summary>
    /// A payroll database as the Web API sends and receives it (the view of
    /// AuthorizationLib.Models.PayrollDatabase); UserManager.AddDatabaseLogin fills its login.
    /// </summary>
    public class PayrollDatabaseView
    {
        public string DatabaseName { get; set; }
        public string DatabaseAlias { get; set; }
        public int Status { get; set; }
        public string LoginId { get; set; }
        public string LoginPassword { get; set; }
    }
}
