/*
 * A minimal employee record: a long id, employee number, first and last names and free-text notes.
 */
namespace EvlaVo.Entities
{
    public class WeEmployee 
    {
        public virtual long Id { get; set; }
        public virtual string EmployeeNo { get; set; }
        public virtual string LastName { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string Notes { get; set; }
    }
}
