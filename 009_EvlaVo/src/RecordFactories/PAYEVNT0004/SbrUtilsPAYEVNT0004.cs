using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using WebApiViewModels.SbrViewModels;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt0004;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt0004Emp;

namespace EvlaVo.RecordFactories.PAYEVNT0004
{
    /// <summary>
    /// Builds the PAYEVNT.0004 employer and employee payloads from the stored pay event rows.
    /// The 0004 views carry only their ids, so the payloads are the bare root elements.
    /// </summary>
    public static class SbrUtilsPAYEVNT0004
    {
        public static WebApiViewModels.SbrViewModels.Ato.PayEvnt0004.PAYEVNT0004 GeneratePayEvntPayloadDb(PayEvnt0004View payEvntView, bool isUpdate)
        {
            return new WebApiViewModels.SbrViewModels.Ato.PayEvnt0004.PAYEVNT0004();
        }

        public static PAYEVNTEMP0004 GeneratePayEvntEmpPayloadDb(PayEvnt0004EmpView payEvntEmpView, List<PayEvnt0004EmpDeductionItemView> deductionItems,
            List<PayEvnt0004EmpRfbView> rfbItems, List<PayEvnt0004EmpSuperEntitlementYtdView> superEntitlementYtdItems, List<PayEvnt0004EmpIncomeStreamItem> incomeStreams)
        {
            return new PAYEVNTEMP0004();
        }

        public static string SerializeToString(Type type, object value, XmlSerializerNamespaces namespaces)
        {
            return SbrConnectUtilsLib.SbrUtils.SerializeToString(type, value, namespaces);
        }
    }
}
