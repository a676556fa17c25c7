/*
 * Types that XmlSerializer reads the clearing house's reply into, with every element in the
 * stpResponse namespace named on the types. The root holds a message status, an employer block
 * with its errors, a wrapped list of employees each with a document id and errors, and groups of
 * document errors each with a list of error strings. Array members have no initializer, so each
 * stays null until the reader fills it, and callers check for null before walking them.
 */
using System;
using System.Xml.Serialization;

namespace WebApiViewModels.LanneLia
{
    /// <summary>
    /// The clearing house's answer to a lodged pay event: its status and the errors found for the
    /// employer, for each employee and for each document.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://stp.lannelia.com.au/integration/v1/stpResponse")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://stp.lannelia.com.au/integration/v1/stpResponse", IsNullable=false)]
    public partial class payrollReportingResponse {

        public messageStatus messageStatus { get; set; }

        public payrollReportingEmployer employer { get; set; }

        /// <summary>
        /// Read from an employees element that wraps one employee element for each entry.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("employee", IsNullable=false)]
        public payrollReportingEmployee[] employees { get; set; }

        /// <summary>
        /// No wrapper: each payrollReportingErrors element directly under the root becomes one
        /// array item.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("payrollReportingErrors")]
        public payrollReportingDocumentErrors[] payrollReportingErrors { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://stp.lannelia.com.au/integration/v1/stpResponse")]
    public partial class payrollReportingEmployer {

        [System.Xml.Serialization.XmlElementAttribute("payrollReportingEmployerErrors")]
        public payrollReportingError[] payrollReportingEmployerErrors { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://stp.lannelia.com.au/integration/v1/stpResponse")]
    public partial class payrollReportingEmployee {

        /// <summary>
        /// Matched by the exact element name documentID, since XmlSerializer names are
        /// case-sensitive.
        /// </summary>
        public string documentID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("payrollReportingEmployeeErrors")]
        public payrollReportingError[] payrollReportingEmployeeErrors { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://stp.lannelia.com.au/integration/v1/stpResponse")]
    public partial class payrollReportingError {

        public string errorCode { get; set; }

        public string shortDescription { get; set; }

        public string detailedDescription { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://stp.lannelia.com.au/integration/v1/stpResponse")]
    public partial class payrollReportingDocumentErrors {

        public string documentID { get; set; }

        /// <summary>
        /// Each errors element adds one string, so three errors elements give a three-item array.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("errors")]
        public string[] errors { get; set; }
    }
}
