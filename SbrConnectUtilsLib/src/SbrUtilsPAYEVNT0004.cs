using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using EvlaVo.RecordFactories.PAYEVNT0004;
using WebApiViewModels.SbrViewModels;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt0004;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt0004Emp;

namespace SbrConnectUtilsLib
{
    /// <summary>
    /// Builds the PAYEVNT0004 and PAYEVNTEMP0004 XML models from the stored pay event views. The
    /// 0004 views hold only their row ids and the 0004 models have no members, so the models come
    /// out as their root elements.
    /// </summary>
    public static class SbrUtilsPAYEVNT0004
    {
        public static PAYEVNT0004 GeneratePayEvntPayloadDb(PayEvnt0004View payEvntView, bool isUpdate)
        {
            return new PAYEVNT0004();
        }

        public static PAYEVNTEMP0004 GeneratePayEvntEmpPayloadDb(PayEvnt0004EmpView payEvntEmpView, List<PayEvnt0004EmpDeductionItemView> deductionItems,
            List<PayEvnt0004EmpRfbView> rfbItems, List<PayEvnt0004EmpSuperEntitlementYtdView> superEntitlementYtdItems,
            List<PayEvnt0004EmpIncomeStreamItem> incomeStreamItems)
        {
            return new PAYEVNTEMP0004();
        }

        public static string SerializeToString(Type type, object value, XmlSerializerNamespaces namespaces)
        {
            return SbrUtils.SerializeToString(type, value, namespaces);
        }
    }
}
