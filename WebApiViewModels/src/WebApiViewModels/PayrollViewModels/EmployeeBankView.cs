/*
 * Describes one bank account for an employee, with rules that DataAnnotations validation checks:
 * every text field is length-limited, and all except AccountName must contain no quote characters.
 * PayAmount, BalanceOfPay and Order are carried as given, and nothing here checks them against
 * each other.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel.DataAnnotations;

namespace WebApiViewModels.PayrollViewModels
{
    public class EmployeeBankView
    {
        public virtual int idEmployeeBank { get; set; }

        [DataMember]
        [RegularExpression(@"([^'""])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(20, ErrorMessage = "{0} Max length {1}.")]
        public virtual string EmpCode { get; set; }

        /// <summary>
        /// Lengths differ per field; an 8-character BSBCode fails with "BSBCode Max length 7."
        /// </summary>
        [DataMember]
        [RegularExpression(@"([^'""])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(7, ErrorMessage = "{0} Max length {1}.")]
        public virtual string BSBCode { get; set; }

        [DataMember]
        [RegularExpression(@"([^'""])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(50, ErrorMessage = "{0} Max length {1}.")]
        public virtual string AccountNumber { get; set; }

        [DataMember]
        [RegularExpression(@"([^'""])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(10, ErrorMessage = "{0} Max length {1}.")]
        public virtual string EFTCode { get; set; }

        /// <summary>
        /// AccountName has no quote pattern, so quotes are allowed, but Required rejects null,
        /// empty and whitespace-only names.
        /// </summary>
        [DataMember]
        [StringLength(50, ErrorMessage = "{0} Max length {1}.")]
        [Required]
        public virtual string AccountName { get; set; }

        /// <summary>
        /// Optional; null is distinct from an amount of 0.
        /// </summary>
        [DataMember]
        public virtual Nullable<decimal> PayAmount { get; set; }

        /// <summary>
        /// Required on a nullable bool rejects only null. False is accepted, so callers must send
        /// true or false explicitly.
        /// </summary>
        [DataMember]
        [Required]
        public virtual Nullable<bool> BalanceOfPay { get; set; }

        [DataMember]
        public virtual Nullable<int> Order { get; set; }
        
        [DataMember]
        [RegularExpression(@"([^'""])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(50, ErrorMessage = "{0} Max length {1}.")]
        public virtual string BankName { get; set; }

        [DataMember]
        [RegularExpression(@"([^'""])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(50, ErrorMessage = "{0} Max length {1}.")]
        public virtual string BankBranchName { get; set; }

        [DataMember]
        [RegularExpression(@"([^'""])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(3, ErrorMessage = "{0} Max length {1}.")]
        public virtual string BankState { get; set; }



    }
}
