using System;

namespace WebApiViewModels.ViewModels
{
    /// <summary>
    /// What every status update view sends back for one posted request: its status, when it was
    /// set, and the errors gathered while the request was processed.
    /// </summary>
    public abstract class StatusUpdateView
    {
        public virtual string ChangeStatus { get; set; }
        public virtual Nullable<DateTime> ChangeStatusDate { get; set; }
        public virtual Nullable<DateTime> ChangeStatusDateTime { get; set; }
        public virtual string ErrorMessage { get; set; }

        /// <summary>
        /// Appends an error to ErrorMessage, one error a line, so the callers' test for an empty
        /// ErrorMessage tells whether any error was found.
        /// </summary>
        public virtual void AddError(string error)
        {
            ErrorMessage = string.IsNullOrEmpty(ErrorMessage) ? error : ErrorMessage + Environment.NewLine + error;
        }
    }
}
