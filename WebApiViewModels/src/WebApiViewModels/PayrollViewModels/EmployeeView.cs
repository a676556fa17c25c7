/*
 * Represents an employee with contact, address and payroll assignment fields, plus child lists of
 * detail, pay, bank, email, leave and super records. User-defined fields exist in two forms: a
 * legacy string and a list of EmployeeUserDefinedFieldView. Only UserDefinedFieldsJson is
 * serialized, under the name userDefinedFields. IncludeStructuredUdf, which is not serialized,
 * decides which form that property emits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace WebApiViewModels.PayrollViewModels
{
    public class EmployeeView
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
        public virtual Nullable<DateTime> DateOfBirth { get; set; }
        public virtual Nullable<DateTime> HiredDate { get; set; }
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
        /// <summary>
        /// PayFrequency is the one property here with a validation attribute, limited to 20
        /// characters.
        /// </summary>
        [StringLength(20, ErrorMessage = "{0} Max Length {1}.")]
        public virtual string PayFrequency { get; set; }
        public virtual string Location { get; set; }
        public virtual string PayPoint { get; set; }
        public virtual string WorkersCompCode { get; set; }
        public virtual string JobClassification { get; set; }
        [JsonIgnore]
        public virtual string UserDefinedFields { get; set; }
        [JsonIgnore]
        public virtual IList<EmployeeUserDefinedFieldView> UserDefinedFieldsMetadata { get; set; }
        [JsonIgnore]
        public bool IncludeStructuredUdf { get; set; }
        /// <summary>
        /// Getting returns the legacy string unless IncludeStructuredUdf is true, in which case it
        /// returns the list. Because that flag is JsonIgnore, it must be set in code before
        /// serializing.
        /// </summary>
        [JsonProperty("userDefinedFields")]
        [JsonConverter(typeof(EmployeeUserDefinedFieldsJsonConverter))]
        public object UserDefinedFieldsJson
        {
            get
            {
                if (!IncludeStructuredUdf)
                {
                    return UserDefinedFields;
                }
                return UserDefinedFieldsMetadata;
            }
            // A string lands in UserDefinedFields and a field list in UserDefinedFieldsMetadata.
            // Null or any other value leaves both unchanged, and IncludeStructuredUdf is not
            // touched either way.
            set
            {
                if (value is string legacyValue)
                {
                    UserDefinedFields = legacyValue;
                    return;
                }
                if (value is IList<EmployeeUserDefinedFieldView> fields)
                {
                    UserDefinedFieldsMetadata = fields;
                }
            }
        }
        /// <summary>
        /// These collections are nullable references with no default, so a new instance holds null
        /// lists until they are assigned.
        /// </summary>
        public virtual IList<EmployeeDetailView> EmployeeDetail { get; set; }
        public virtual IList<EmployeeAddDedView> EmployeeAddDeds { get; set; }
        public virtual IList<EmployeeAddRateView> EmployeeAddRates { get; set; }
        public virtual IList<EmployeeBankView> EmployeeBanks { get; set; }
        public virtual IList<EmployeeEmailView> EmployeeEmails { get; set; }
        public virtual IList<EmployeeLeaveView> EmployeeLeaves { get; set; }
        public virtual IList<EmployeeSuperContView> EmployeeSuperConts { get; set; }
        public virtual Nullable<bool> EmailUsedForPayslips { get; set; }
        public virtual Nullable<bool> EmailUsedForPaymentSummaries { get; set; }
        public virtual string EmailType { get; set; }
        public virtual string ReferenceNumber { get; set; }
        public virtual Nullable<bool> OnBoarding { get; set; }
        public virtual Nullable<bool> Terminated { get; set; }
    }


}
