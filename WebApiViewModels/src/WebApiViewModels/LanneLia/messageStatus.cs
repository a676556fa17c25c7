using System;
using System.Xml.Serialization;

namespace WebApiViewModels.LanneLia
{
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://stp.lannelia.com.au/integration/v1/stpResponse")]
    public enum messageStatus {
        
        INVALID_API_REQUEST,
        
        LANNELIA_SYSTEM_ERROR,
        
        SUBMISSION_FAILED_VALIDATION,
        
        PRE_SUBMISSION_PASSED_VALIDATION,
        
        SUBMISSION_INITIATED,
        
        SUBMISSION_FAILED_SECONDARY_VALIDATION,
        
        ATO_RECEIPT,
        
        ATO_WARNING,
        
        ATO_PARTIAL_SUCCESS,
        
        ATO_SUCCESS,
        
        ATO_ERROR,

        PAYEVNT_EXPORTED,

        RECEIVED,

        SCHEMA_INVALID,

        SCHEMA_INVALID_FROM_AGENT,

        SCHEMA_OK,

        SCHEMA_OK_FROM_AGENT,

        SCHEMA_OK_PENDING_SUBMISSION,

        VALIDATION_FAILED_TECHNICAL,

        VALIDATION_FAILED_ALL,

        VALIDATION_FAILED_BUSINESS,

        VALIDATION_FAILED_NO_CUSTOMERS,

        VALIDATION_OK,

        SUBMISSION_FAILED_OTHER,
    }
}
