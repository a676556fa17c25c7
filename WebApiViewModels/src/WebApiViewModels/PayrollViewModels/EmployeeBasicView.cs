/*
 * Carries an employee's core personal, address and payroll assignment fields. The user-defined
 * fields are held two ways, as a raw string and as a list of EmployeeUserDefinedFieldView, and
 * Json.NET is told to ignore both, along with the flag. Instead, one "userDefinedFields" property,
 * passed through EmployeeUserDefinedFieldsJsonConverter, exposes one of the two, chosen by
 * IncludeStructuredUdf. Set that flag before serialising.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;

namespace WebApiViewModels.PayrollViewModels
{
    public class EmployeeBasicView
    {
        public virtual int idEmployee { get; set; }

        public virtual string EmpCode { get; set; }

        public virtual string Surname { get; set; }

        public virtual string FirstName { get; set; }

        public virtual string MiddleName { get; set; }

        public virtual string PreferredName { get; set; }

        public virtual string Title { get; set; }

        public virtual string Gender { get; set; }

        public virtual string MaritalStatus { get; set; }

        public virtual System.Nullable<DateTime> DateOfBirth { get; set; }

        public virtual System.Nullable<DateTime> HiredDate { get; set; }

        public virtual string AboriginalTorresStrait { get; set; }

        public virtual string Street { get; set; }

        public virtual string SuburbCity { get; set; }

        public virtual string State { get; set; }

        public virtual string Postcode { get; set; }

        public virtual string Country { get; set; }

        public virtual string PostalStreet { get; set; }

        public virtual string PostalSuburbCity { get; set; }

        public virtual string PostalState { get; set; }

        public virtual string PostalPostcode { get; set; }

        public virtual string PostalCountry { get; set; }

        public virtual string Telephone1 { get; set; }

        public virtual string Telephone2 { get; set; }

        public virtual string DefaultEmail { get; set; }

        public virtual string PayrollCompany { get; set; }

        public virtual string PayFrequency { get; set; }

        public virtual string Location { get; set; }

        public virtual string PayPoint { get; set; }

        public virtual string WorkersCompCode { get; set; }

        public virtual string JobClassification { get; set; }

        [JsonIgnore]
        public virtual string UserDefinedFields { get; set; }

        [JsonIgnore]
        public virtual IList<EmployeeUserDefinedFieldView> UserDefinedFieldsMetadata { get; set; }

        /// <summary>
        /// Never read from or written to JSON, so after deserialising it keeps its default false
        /// unless code sets it. False selects the string form.
        /// </summary>
        [JsonIgnore]
        public bool IncludeStructuredUdf { get; set; }

        [JsonProperty("userDefinedFields")]
        [JsonConverter(typeof(EmployeeUserDefinedFieldsJsonConverter))]
        public object UserDefinedFieldsJson
        {
            get
            {
                // When the flag is true, the list is returned even if it is null and the string is
                // ignored; when it is false, the list is ignored.
                return IncludeStructuredUdf ? (object)UserDefinedFieldsMetadata : UserDefinedFields;
            }
            set
            {
                // The value's runtime type picks the target: a string fills UserDefinedFields, a
                // list fills the metadata, and null or any other type leaves both unchanged. The
                // flag is not touched, so a list read in is returned by the getter only once
                // IncludeStructuredUdf is set to true.
                if (value is string legacyFormat)
                {
                    UserDefinedFields = legacyFormat;
                }
                else if (value is IList<EmployeeUserDefinedFieldView> metadata)
                {
                    UserDefinedFieldsMetadata = metadata;
                }
            }
        }

        public virtual Nullable<bool> IsAnnualisedSalary { get; set; }

        public virtual Nullable<DateTime> AnnualisedAnniversaryDate { get; set; }
    }
}
