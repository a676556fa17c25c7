/*
 * The 0003 employer row: the shared members plus a nullable gross payments total.
 */
using System;

namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0003View : PayEvntViewBase
    {
        public virtual Nullable<double> PayerTotalATOGrossPayments { get; set; }
    }
}
