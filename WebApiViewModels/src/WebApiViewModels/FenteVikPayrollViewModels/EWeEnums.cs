// In WebApiViewModels, which WeLeaveTypeHelper imports beside the FenteVik views: EvlaVo
// automaps every type of WebApiViewModels.FenteVikPayrollViewModels as a table.
namespace WebApiViewModels
{
    /// <summary>
    /// The unit of a FenteVik long service leave entitlement period.
    /// </summary>
    public enum EWeEntitlementUnit
    {
        Income,
        Month,
        Year,
    }

    /// <summary>
    /// How FenteVik accrues long service leave.
    /// </summary>
    public enum EWeLslAccrualCalculationType
    {
        None,
        Accrual,
        DailyRate,
        AnnualSalary,
    }
}
