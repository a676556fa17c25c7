
/*
 * Just an employee's Id, number and first and last name.
 */
namespace WebApiViewModels.FenteVikPayrollViewModels
{
    public class WeEmployeeBasicView
    {
        public virtual int Id { get; set; }
        public virtual string EmployeeNo { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string LastName { get; set; }
    }
}
