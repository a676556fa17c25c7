using System;
using System.Collections.Generic;

namespace WebApiViewModels.FenteVikPayrollViewModels
{
    public class WeLslAccrualRateView
    {
        public virtual long DaysEmployed { get; set; }
        public virtual double Rate { get; set; }
        public virtual int EntitlementCalcDate { get; set; }
        public virtual Nullable<long> CalculationType { get; set; }
    }
}
