/*
 * Holds the defaults that every request shares: validated software details, one set of MTOM,
 * schema validation and signing flags, an optional business certificate and an optional
 * subscription id. CreateRequest stamps these onto each new Request. Constructors either take a
 * ready SoftwareInformationType or build one from organisation, product and version text, and both
 * paths go through the same validating setter. The flags object is handed over as is, so the
 * factory and the requests it created keep referring to it until SetDefaultRequestFlags swaps in a
 * new one.
 */
namespace Dradatix.Core.Services.Requester
{
    using System;
    using System.Security.Cryptography.X509Certificates;
    using Dradatix.Core.Util;

    public class DRADATIXCoreServicesRequestFactory
    {
        #region Private Attributes

        private SoftwareInformationType _defaultSoftwareInformation;
        private string _defaultSoftwareSubscriptionId;
        #endregion

        #region Properties

        /// <summary>
        /// The getter is private and only CreateRequest reads it. The setter accepts null, and a
        /// null certificate is passed on to the request, which then fails its send check whenever
        /// signing is on.
        /// </summary>
        public X509Certificate2 DefaultBusinessCertificate { private get; set; }

        /// <summary>
        /// The Default flag properties change this object in place. Because they assign members
        /// through a property, RequestFlags must be a reference type, so a change made here also
        /// shows in requests already created with this object.
        /// </summary>
        private RequestFlags defaultRequestFlags { get; set; }

        public bool DefaultMTOM
        {
            get
            {
                return defaultRequestFlags.MTOM;
            }
            set
            {
                if (defaultRequestFlags.MTOM == value)
                {
                    return;
                }
                defaultRequestFlags.MTOM = value;
            }
        }

        public bool DefaultSchemaValidation
        {
            get
            {
                return defaultRequestFlags.SchemaValidation;
            }
            set
            {
                if (defaultRequestFlags.SchemaValidation == value)
                {
                    return;
                }
                defaultRequestFlags.SchemaValidation = value;
            }
        }

        public bool DefaultSigning
        {
            get
            {
                return defaultRequestFlags.Signing;
            }
            set
            {
                if (defaultRequestFlags.Signing == value)
                {
                    return;
                }
                defaultRequestFlags.Signing = value;
            }
        }

        private SoftwareInformationType defaultSoftwareInformation
        {
            get
            {
                return this._defaultSoftwareInformation;
            }
            set
            {
                // Checks run in order and stop at the first failure. Empty text also raises
                // ArgumentNullException rather than ArgumentException, with the parameter name
                // naming the missing part: an empty product gives "product".
                if (value == null)
                    throw new ArgumentNullException("softwareInformation");
                if (string.IsNullOrEmpty(value.OrganisationNameDetailsOrganisationalNameText))
                    throw new ArgumentNullException("organisation");
                if (string.IsNullOrEmpty(value.SoftwareInformationProductNameText))
                    throw new ArgumentNullException("product");
                if (string.IsNullOrEmpty(value.SoftwareInformationProductVersionText))
                    throw new ArgumentNullException("version");
                this._defaultSoftwareInformation = value;
            }
        }


        public string DefaultSoftwareSubscriptionId
        {
            get
            {
                return this._defaultSoftwareSubscriptionId;
            }
            set
            {
                // Null and blank input are rejected separately: null throws ArgumentNullException,
                // while "" or "   " throws ArgumentException. Once set, the id can never go back
                // to null, so every later request gets it.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (string.IsNullOrEmpty(value) || value.Trim().Length == 0)
                {
                    throw new ArgumentException("value");
                }
                this._defaultSoftwareSubscriptionId = value;
            }
        }
        #endregion

        /// <summary>
        /// Software details are validated before the flags object is created, so a bad argument
        /// throws before any flags exist.
        /// </summary>
        public DRADATIXCoreServicesRequestFactory(SoftwareInformationType softwareInformation, bool mtom, bool schemaValidation, bool signing)
        {
            this.defaultSoftwareInformation = softwareInformation;
            defaultRequestFlags = new RequestFlags(mtom, schemaValidation, signing);
        }

        public DRADATIXCoreServicesRequestFactory(SoftwareInformationType softwareInformation, bool mtom, bool schemaValidation, bool signing, X509Certificate2 businessCertificate)
            : this(softwareInformation, mtom, schemaValidation, signing)
        {
            if (businessCertificate == null)
                throw new ArgumentNullException("businessCertificate");
            this.DefaultBusinessCertificate = businessCertificate;
        }

        /// <summary>
        /// Defaults are MTOM off, schema validation off and signing on. With signing on and no
        /// certificate, requests from this factory fail validation until a certificate is set on
        /// them.
        /// </summary>
        public DRADATIXCoreServicesRequestFactory(SoftwareInformationType softwareInformation)
            : this(softwareInformation, false, false, true)
        {
        }

        public DRADATIXCoreServicesRequestFactory(SoftwareInformationType softwareInformation, X509Certificate2 businessCertificate)
            : this(softwareInformation)
        {
            if (businessCertificate == null)
                throw new ArgumentNullException("businessCertificate");
            this.DefaultBusinessCertificate = businessCertificate;
        }

        /// <summary>
        /// Builds the software details from plain text and assigns them through the validating
        /// setter, so empty text throws here. Example: ("Org", "", "1.0") throws
        /// ArgumentNullException named "product".
        /// </summary>
        public DRADATIXCoreServicesRequestFactory(string organisation, string product, string version, bool mtom, bool schemaValidation, bool signing)
        {
            SoftwareInformationType softwareInformation = new SoftwareInformationType();
            softwareInformation.OrganisationNameDetailsOrganisationalNameText = organisation;
            softwareInformation.SoftwareInformationProductNameText = product;
            softwareInformation.SoftwareInformationProductVersionText = version;
            this.defaultSoftwareInformation = softwareInformation;
            defaultRequestFlags = new RequestFlags(mtom, schemaValidation, signing);
        }

        public DRADATIXCoreServicesRequestFactory(string organisation, string product, string version, bool mtom, bool schemaValidation, bool signing, X509Certificate2 businessCertificate) :
            this(organisation, product, version, mtom, schemaValidation, signing)
        {
            // This runs after the chained constructor has validated the software details, so a bad
            // software argument is reported before a null certificate.
            if (businessCertificate == null)
                throw new ArgumentNullException("businessCertificate");
            this.DefaultBusinessCertificate = businessCertificate;
        }

        public DRADATIXCoreServicesRequestFactory(string organisation, string product, string version) :
            this(organisation, product, version, false, false, true)
        {
        }

        public DRADATIXCoreServicesRequestFactory(string organisation, string product, string version, X509Certificate2 businessCertificate) :
            this(organisation, product, version)
        {
            if (businessCertificate == null)
                throw new ArgumentNullException("businessCertificate");
            this.DefaultBusinessCertificate = businessCertificate;
        }


        /// <summary>
        /// Replaces the flags object instead of changing it, so requests made earlier keep their
        /// old flags while later ones get the new values.
        /// </summary>
        public void SetDefaultRequestFlags(bool mtom, bool schemaValidation, bool signing)
        {
            this.defaultRequestFlags = new RequestFlags(mtom, schemaValidation, signing);
        }

        /// <summary>
        /// The request receives the current software details, flags object and certificate. The
        /// subscription id is copied only when one was set, because the request's setter rejects
        /// null.
        /// </summary>
        public IRequest CreateRequest(ServiceType coreService, string agencyIdentifier, string messageType)
        {
            IRequest requester = new Request(coreService, agencyIdentifier, messageType, this.defaultSoftwareInformation, defaultRequestFlags, this.DefaultBusinessCertificate);
            if (this.DefaultSoftwareSubscriptionId != null)
                requester.SoftwareSubscriptionId = this.DefaultSoftwareSubscriptionId;
            return requester;
        }

        /// <summary>
        /// Works like the overload above, but also sets ServiceEndpoint on the request, which
        /// forwards it to the request's service query.
        /// </summary>
        public IRequest CreateRequest(ServiceType coreService, string agencyIdentifier, string messageType, string serviceEndpoint)
        {
            IRequest requester = new Request(coreService, agencyIdentifier, messageType, this.defaultSoftwareInformation, defaultRequestFlags, this.DefaultBusinessCertificate);
            requester.ServiceEndpoint = serviceEndpoint;
            if (this.DefaultSoftwareSubscriptionId != null)
                requester.SoftwareSubscriptionId = this.DefaultSoftwareSubscriptionId;
            return requester;
        }
    }
}
