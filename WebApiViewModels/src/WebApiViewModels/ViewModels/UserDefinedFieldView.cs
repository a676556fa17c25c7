/*
 * Describes one user-defined field on a page: its name, description, data type and size, default
 * value and the value it holds.
 */
namespace WebApiViewModels.ViewModels
{
    public class UserDefinedFieldView
    {
        public virtual string PageName { get; set; }
        public virtual string FieldName { get; set; }
        public virtual string Description { get; set; }
        public virtual string DataType { get; set; }
        public virtual int FieldSize { get; set; }
        public virtual string DefaultValue { get; set; }
        public virtual string DataValue { get; set; }
    }
}
