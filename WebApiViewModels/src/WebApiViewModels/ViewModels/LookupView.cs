/*
 * One lookup entry: its Type, Code, Description and a non-nullable Active flag.
 */
namespace WebApiViewModels.ViewModels
{
    public class LookupView
    {
        public virtual string Type { get; set; }
        public virtual string Code { get; set; }
        public virtual string Description { get; set; }
        public virtual bool Active { get; set; }
    }
}
