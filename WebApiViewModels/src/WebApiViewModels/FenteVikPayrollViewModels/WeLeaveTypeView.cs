
/*
 * A leave type: a long id, a short description and a type string.
 */
namespace WebApiViewModels.FenteVikPayrollViewModels
{
    public class WeLeaveTypeView
    {
        public virtual long Id { get; set; }
        public virtual string ShortDesc { get; set; }
        public virtual string Type { get; set; }
    }
}
