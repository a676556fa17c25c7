/*
 * Holds one AddDedCode entry for an employee EmpCode, with optional flag, value, standard, cost
 * account and member number, and DataAnnotations limits on every text field.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel.DataAnnotations;

namespace WebApiViewModels.PayrollViewModels
{
    public class EmployeeAddDedView
    {
        public virtual int idEmployeeAddDed { get; set; }
        /// <summary>
        /// RegularExpressionAttribute must match the whole value, so this pattern accepts only text
        /// with no single or double quote: "AB'C" fails, while null or empty passes. A 21-character
        /// EmpCode fails with "EmpCode Max length 20."
        /// </summary>
        [DataMember, RegularExpression(@"([^'""])*"), StringLength(20, ErrorMessage = "{0} Max length {1}.")]
        public virtual string EmpCode { get; set; }
        [DataMember, RegularExpression(@"([^'""])*"), StringLength(12, ErrorMessage = "{0} Max length {1}.")]
        public virtual string AddDedCode { get; set; }
        [DataMember]
        public virtual Nullable<bool> LoadFromRegister { get; set; }
        [DataMember]
        public virtual Nullable<decimal> Value { get; set; }
        [DataMember]
        public virtual Nullable<decimal> Standard { get; set; }
        [DataMember, RegularExpression(@"([^'""])*"), StringLength(120, ErrorMessage = "{0} Max length {1}.")]
        public virtual string CostAccount { get; set; }
        [DataMember, RegularExpression(@"([^'""])*"), StringLength(30, ErrorMessage = "{0} Max length {1}.")]
        public virtual string MemberNumber { get; set; }
    }
}
