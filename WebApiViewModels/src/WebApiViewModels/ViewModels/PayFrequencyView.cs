/*
 * A plain data holder for one pay frequency: its code, description, frequency and an optional
 * current period end.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    public class PayFrequencyView
    {
        public virtual string Code { get; set; }
        public virtual string Description { get; set; }
        public virtual string Frequency { get; set; }
        public virtual Nullable<DateTime> CurrentPeriodEnd { get; set; }
    }
}
