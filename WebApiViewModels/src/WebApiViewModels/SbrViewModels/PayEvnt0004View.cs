/*
 * A standalone 0004 employer row that inherits nothing and holds only idPayEvnt.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0004View
    {
        public virtual int idPayEvnt { get; set; }
    }
}
