/*
 * A standalone 0004 super entitlement row that holds only its integer key.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0004EmpSuperEntitlementYtdView
    {
        public virtual int idPayEvnt0004EmpSuperEntitlementYtd { get; set; }
    }
}
