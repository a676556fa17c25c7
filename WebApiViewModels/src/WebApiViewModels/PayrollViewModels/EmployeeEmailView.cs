/*
 * Carries one employee email entry, with DataAnnotations attributes that a validator checks
 * against each incoming value. EmployeeView holds a list of these in EmployeeEmails.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using WebApiViewModels.Utils;

namespace WebApiViewModels.PayrollViewModels
{
    public class EmployeeEmailView
    {
        public virtual int idEmployeeEmail { get; set; }
        /// <summary>
        /// The pattern must match the whole value, so any single or double quote makes it invalid,
        /// while null passes. The length message fills {0} and {1}, giving for example "EmpCode Max
        /// length 20" for a 21-character code.
        /// </summary>
        [RegularExpression("([^'\"])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(20, ErrorMessage = "{0} Max length {1}")]
        [DataMember()]
        public virtual string EmpCode { get; set; }
        [RegularExpression("([^'\"])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(100, ErrorMessage = "{0} Max length {1}")]
        [DataMember()]
        [Required()]
        public virtual string EmailAddress { get; set; }
        [DataMember()]
        public virtual Nullable<bool> UseAsDefault { get; set; }
        [DataMember()]
        public virtual Nullable<bool> UseForPayslips { get; set; }
        [RegularExpression("([^'\"])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(60, ErrorMessage = "{0} Max length {1}")]
        [DataMember()]
        public virtual string ZIPPassword { get; set; }
        [DataMember()]
        public virtual Nullable<bool> UseForPaymentSummaries { get; set; }
        [DataMember()]
        public virtual string EmailType { get; set; }
    }
}
