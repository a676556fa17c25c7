namespace Dradatix.Core.Services.Requester
{
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Xml;

    /// <summary>
    /// Exception returned by the Base service classes.
    /// </summary>
    [Serializable]
    public class SBRCoreException : SBRException, ISerializable
    {
        internal SBRCoreException() : base()
        {
        }

        internal SBRCoreException(string message) : base(message)
        {
        }

        /// <summary>
        /// The fault is read at construction, and the sub-codes are captured then too.
        /// </summary>
        internal SBRCoreException(string message, FaultException inner) : base(message, inner)
        {
            soapFault = inner;
            messageFault = soapFault.CreateMessageFault();
            // Every fault property below returns empty or null when there is no message fault,
            // instead of throwing.
            hasMessageFault = messageFault != null;
            extractSubCodeHierarchy();
        }

        //If the class is sealed then it should have a private constructor; othewise it should be protected
        protected SBRCoreException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        } 

        private MessageFault messageFault { get; set; }
        private bool hasMessageFault { get; set; }
        private FaultException soapFault { get; set; }

        /// <summary>
        /// Underlying SOAP fault code.
        /// </summary>
        protected FaultCode faultCode
        {
            get
            {
                FaultCode code = null;
                if (hasMessageFault)
                {
                    code = messageFault.Code;
                }
                return code;
            }
        }
        
        /// <summary>
        /// Gets the fault code of this exception.
        /// </summary>
        public DRADATIXCode Code
        {
            get
            {
                DRADATIXCode code = null;
                if (hasMessageFault)
                {
                    FaultCode messageFaultCode = messageFault.Code;
                    code = new DRADATIXCode(messageFaultCode.Name, messageFaultCode.Namespace);
                }
                return code;
            }
        }



        /// <summary>
        /// Gets an XML representation of the details attribute. Details is a child element of the root Body element containing
        /// information about the exception.
        /// </summary>
        public string DetailsAsString
        {
            get
            {
                string details = string.Empty;
                if (hasMessageFault)
                {
                    if (messageFault.HasDetail)
                    {
                        // Returns the detail's inner XML trimmed; it is empty when there is no
                        // detail.
                        details = DetailsAsXml.InnerXml.Trim();                        
                    }
                }
                return details;
            }
        }

        /// <summary>
        /// Gets an XML representation of the details attribute. Details is a child element of the root Body element containing
        /// information about the exception.
        /// </summary>
        public XmlElement DetailsAsXml
        {
            get
            {
                XmlElement details = null;
                if (hasMessageFault)
                {
                    if (messageFault.HasDetail)
                    {
                        details = messageFault.GetDetail<XmlElement>();
                    }
                }
                return details;
            }
        }

        /// <summary>
        /// Gets the SOAP node. Provides information about where the exception occurred.
        /// </summary>
        public string Node
        {
            get
            {
                string node = string.Empty;
                if (hasMessageFault)
                {
                    node = messageFault.Node;
                }
                return node;
            }
        }

        /// <summary>
        /// Gets the text in the fault reason.
        /// </summary>
        public string ReasonText
        {
            get
            {
                string reasonText = string.Empty;
                if (hasMessageFault)
                {
                    // Reason.ToString gives the reason text chosen by FaultReason; the other
                    // translations are not included.
                    reasonText = messageFault.Reason.ToString();
                }
                return reasonText;
            }
        }

        /// <summary>
        /// Returns sub-codes as a hierarchy. Allows the retrieval of multiple subcode information
        /// in one call.
        /// </summary>
        public Collection<DRADATIXCode> SubCodeHierarchy { get; private set; }
        /// <summary>
        /// Walks the SubCode chain from the top code down; the top code itself is excluded. The
        /// result is empty, never null, when there is no fault.
        /// </summary>
        private void extractSubCodeHierarchy()
        {
            var code = new Collection<DRADATIXCode>();
            if (this.faultCode != null)
            {
                FaultCode subCode = this.faultCode.SubCode;
                while (subCode != null)
                {
                    code.Add(new DRADATIXCode(subCode.Name, subCode.Namespace));
                    subCode = subCode.SubCode;
                }
            }
            SubCodeHierarchy = code;
        }
    }

}
