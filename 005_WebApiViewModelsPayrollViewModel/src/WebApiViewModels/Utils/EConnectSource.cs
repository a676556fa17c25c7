namespace WebApiViewModels.Utils
{
    /// <summary>
    /// The payroll a FenteVik staged employee's change came from (its SourceID).
    /// </summary>
    public enum EConnectSource
    {
        Valbedor,
    }
}
