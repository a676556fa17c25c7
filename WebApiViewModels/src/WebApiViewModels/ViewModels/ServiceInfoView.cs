/*
 * Holds one service setting as a key and a value filed under a category.
 */
namespace WebApiViewModels.ViewModels
{
    public class ServiceInfoView
    {
        public virtual string Category { get; set; }
        public virtual string Key { get; set; }
        public virtual string Value { get; set; }
    }
}
