/*
 * Carries one superannuation contribution line for an employee, with DataAnnotations rules that a
 * validator applies to each value. EmployeeView holds a list of these in EmployeeSuperConts. Text
 * fields share one pattern that rejects quote characters, each with its own maximum length.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using WebApiViewModels.Utils;

namespace WebApiViewModels.PayrollViewModels
{
    public class EmployeeSuperContView
    {

        public virtual int idEmployeeSuperCont { get; set; }
        [RegularExpression("([^'\"])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(20, ErrorMessage = "{0} Max length {1}.")]
        [DataMember()]
        public virtual string EmpCode { get; set; }
        /// <summary>
        /// Required rejects null, empty and whitespace-only strings, so a fund code must be present
        /// as well as being quote-free and at most 100 characters.
        /// </summary>
        [RegularExpression("([^'\"])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(100, ErrorMessage = "{0} Max length {1}.")]
        [DataMember()]
        [Required()]
        public virtual string FundCode { get; set; }
        [DataMember()]
        public virtual Nullable<DateTime> DateJoined { get; set; }
        [RegularExpression("([^'\"])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(20, ErrorMessage = "{0} Max length {1}.")]
        [DataMember()]
        public virtual string MembershipNumber { get; set; }
        [RegularExpression("([^'\"])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(32, ErrorMessage = "{0} Max length {1}.")]
        [DataMember()]
        public virtual string AccountName { get; set; }
        [RegularExpression("([^'\"])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(10, ErrorMessage = "{0} Max length {1}.")]
        [DataMember()]
        public virtual string CategoryCode { get; set; }
        /// <summary>
        /// Money values here are decimal and nullable, so an omitted amount stays null rather than
        /// 0.
        /// </summary>
        [DataMember()]
        public virtual Nullable<decimal> SalaryForSuper { get; set; }
        [RegularExpression("([^'\"])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(30, ErrorMessage = "{0} Max length {1}.")]
        [DataMember()]
        public virtual string ContributionCode { get; set; }
        /// <summary>
        /// EnumDataType requires the string to name a member of
        /// EmployeeEnums.ESuperContributionType. Combined with Required, a missing or unrecognised
        /// type fails validation.
        /// </summary>
        [RegularExpression("([^'\"])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(30, ErrorMessage = "{0} Max length {1}.")]
        [Required()]
        [DataMember()]
        [EnumDataType(typeof(EmployeeEnums.ESuperContributionType))]
        public virtual string ContributionType { get; set; }
        [DataMember()]
        public virtual Nullable<decimal> ContributionAmount { get; set; }
        [DataMember()]
        public virtual Nullable<decimal> Allocation { get; set; }
        [RegularExpression("([^'\"])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(50, ErrorMessage = "{0} Max length {1}.")]
        [DataMember()]
        public virtual string CostAccount { get; set; }
        /// <summary>
        /// Because the type is a plain bool, an absent value deserializes as false and still
        /// satisfies Required.
        /// </summary>
        [DataMember()]
        [Required()]
        public virtual bool IsPrimaryContribution { get; set; }
        [DataMember()]
        public virtual Nullable<DateTime> DateTerminated { get; set; }
    }
}
