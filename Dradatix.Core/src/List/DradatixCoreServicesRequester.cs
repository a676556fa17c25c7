namespace Dradatix.Core.List
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
    using System.Xml.Serialization;

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace="http://sbr.gov.au/comn/list.02.service", ConfigurationName="Dradatix.Core.List.IList02")]
    public interface IList02
    {
        [ServiceKnownType(typeof(global::Dradatix.Core.Services.base64Binary))]
        [OperationContract(Action="http://sbr.gov.au/services/list.02.service/List", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        ResponseList List(RequestList request);

        [OperationContract(AsyncPattern=true, Action="http://sbr.gov.au/services/list.02.service/List", ReplyAction="*")]
        System.IAsyncResult BeginList(RequestList request, System.AsyncCallback callback, object asyncState);

		 ResponseList EndList(System.IAsyncResult result);
    }
}

namespace Dradatix.Core.Lodge
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
    using System.Xml.Serialization;

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace="http://sbr.gov.au/comn/lodge.02.service", ConfigurationName="Dradatix.Core.Lodge.ILodge02")]
    public interface ILodge02
    {
        [ServiceKnownType(typeof(global::Dradatix.Core.Services.base64Binary))]
        [OperationContract(Action="http://sbr.gov.au/services/lodge.02.service/LodgeReport", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        ResponseLodgeReport LodgeReport(RequestLodgeReport request);

        [OperationContract(AsyncPattern=true, Action="http://sbr.gov.au/services/lodge.02.service/LodgeReport", ReplyAction="*")]
        System.IAsyncResult BeginLodgeReport(RequestLodgeReport request, System.AsyncCallback callback, object asyncState);

		 ResponseLodgeReport EndLodgeReport(System.IAsyncResult result);
    }
}

namespace Dradatix.Core.PreFill
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
    using System.Xml.Serialization;

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace="http://sbr.gov.au/comn/prefill.02.service", ConfigurationName="Dradatix.Core.PreFill.IPreFill02")]
    public interface IPreFill02
    {
        [ServiceKnownType(typeof(global::Dradatix.Core.Services.base64Binary))]
        [OperationContract(Action="http://sbr.gov.au/services/prefill.02.service/PreFillReport", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        ResponsePreFillReport PreFillReport(RequestPreFillReport request);

        [OperationContract(AsyncPattern=true, Action="http://sbr.gov.au/services/prefill.02.service/PreFillReport", ReplyAction="*")]
        System.IAsyncResult BeginPreFillReport(RequestPreFillReport request, System.AsyncCallback callback, object asyncState);

		 ResponsePreFillReport EndPreFillReport(System.IAsyncResult result);
    }
}

namespace Dradatix.Core.PreLodge
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
    using System.Xml.Serialization;

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace="http://sbr.gov.au/comn/prelodge.02.service", ConfigurationName="Dradatix.Core.PreLodge.IPreLodge02")]
    public interface IPreLodge02
    {
        [ServiceKnownType(typeof(global::Dradatix.Core.Services.base64Binary))]
        [OperationContract(Action="http://sbr.gov.au/services/prelodge.02.service/PreLodgeReport", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        ResponsePreLodgeReport PreLodgeReport(RequestPreLodgeReport request);

        [OperationContract(AsyncPattern=true, Action="http://sbr.gov.au/services/prelodge.02.service/PreLodgeReport", ReplyAction="*")]
        System.IAsyncResult BeginPreLodgeReport(RequestPreLodgeReport request, System.AsyncCallback callback, object asyncState);

		 ResponsePreLodgeReport EndPreLodgeReport(System.IAsyncResult result);
    }
}

namespace Dradatix.Core.Services
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
    
    
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [SerializableAttribute()]
    [XmlTypeAttribute(TypeName="IdentificationDetails.IdentifierName.TextType", Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public enum IdentificationDetailsIdentifierNameTextType {
        
        AgencyInternetDomainName,
    }
        
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [SerializableAttribute()]
    [XmlTypeAttribute(TypeName="Message.Event.Item.Severity.CodeType", Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public enum MessageEventItemSeverityCodeType {
        
        Error,
        
        Warning,
        
        Information,
    }
        
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [SerializableAttribute()]
    [XmlTypeAttribute(TypeName="Message.Timestamp.GenerationSource.CodeType", Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public enum MessageTimestampGenerationSourceCodeType {
        
        BusinessEntity,

        SBRCore,

        GovernmentAgency,

        VANguard,
    }
}
