
/*
 * Only the numeric Id of an employee row.
 */
namespace WebApiViewModels.FenteVikPayrollViewModels
{
    public class WeEmployeeView
    {
        public virtual int Id { get; set; }
    }
}
