/*
 * Adds a nullable MifDataId and a non-nullable TransImportId to StatusUpdateView's members.
 */
namespace WebApiViewModels.ViewModels
{
    public class MifDataStatusUpdateView : StatusUpdateView
    {
        public virtual int? MifDataId { get; set; }
        public virtual int TransImportId { get; set; }
    }
}
