using System.Collections.Generic;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.RecordFactories.PAYEVNT0004
{
    /// <summary>
    /// One income stream of a PAYEVNT0004 employee with the rows read under it. It is the input
    /// of SbrUtilsPAYEVNT0004, so it lives here, where both data layers (DorriRex and EvlaVo, which
    /// reference this library) reach it, in the namespace EvlaVo imports it from.
    /// </summary>
    public class PayEvnt0004EmpIncomeStreamItem
    {
        public PayEvnt0004EmpIncomeStreamView PayEvnt0004EmpIncomeStreamView { get; set; }

        public List<PayEvnt0004EmpAllowanceItemView> PayEvnt0004EmpAllowanceItemViewList { get; set; }

        public List<PayEvnt0004EmpEtpView> PayEvnt0004EmpEtpViewList { get; set; }

        public List<PayEvnt0004EmpLumpSumPaymentView> PayEvnt0004EmpLumpSumPaymentViewList { get; set; }

        public List<PayEvnt0004EmpPaidLeaveView> PayEvnt0004EmpPaidLeaveViewList { get; set; }

        public List<PayEvnt0004EmpSalarySacrificeView> PayEvnt0004EmpSalarySacrificeViewList { get; set; }
    }
}
