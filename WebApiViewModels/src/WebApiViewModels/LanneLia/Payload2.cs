using System;
using System.Xml.Serialization;

namespace WebApiViewModels.LanneLia
{
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://stp.lannelia.com.au/domain/employer/employer", IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        [System.Xml.Serialization.XmlEnumAttribute(":australianBusinessNumber")]
        australianBusinessNumber,
        
        [System.Xml.Serialization.XmlEnumAttribute(":withholdingPayerNumber")]
        withholdingPayerNumber,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://stp.lannelia.com.au/domain/employee/employee", IncludeInSchema=false)]
    public enum ItemChoiceType1 {
        
        [System.Xml.Serialization.XmlEnumAttribute(":contractorABN")]
        contractorABN,
        
        [System.Xml.Serialization.XmlEnumAttribute(":employeeTaxFileNumber")]
        employeeTaxFileNumber,
    }
}
