/*
 * One MifData record: its status, Data and Description text, and optional effective and end dates.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    public class MifDataView
    {
        public virtual Nullable<int> MifDataId { get; set; }
        public virtual string ChangeStatus { get; set; }
        /// <summary>
        /// Data is a single string; its format is not defined here.
        /// </summary>
        public virtual string Data { get; set; }
        public virtual string Description { get; set; }
        public virtual Nullable<DateTime> EffectiveDate { get; set; }
        public virtual Nullable<DateTime> EndDate { get; set; }
    }
}
