namespace WebApiViewModels.Utils
{
    /// <summary>
    /// The payroll a FenteVik staged employee's change came from (its SourceID); Valbedor is the
    /// same number as EmployeeEnums.EWeSourceID.Api.
    /// </summary>
    public enum EConnectSource
    {
        Valbedor,
    }
}
