/*
 * Holds a RateCode and nullable Rate for one employee EmpCode, with quote-free, length-limited
 * text fields.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel.DataAnnotations;

namespace WebApiViewModels.PayrollViewModels
{
    public class EmployeeAddRateView
    {
        public virtual int idEmployeeAddRate { get; set; }

        /// <summary>
        /// A value containing a quote fails with "EmpCode is invalid."; null passes both the
        /// pattern and the length check.
        /// </summary>
        [DataMember]
        [RegularExpression(@"([^'""])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(20, ErrorMessage = "{0} Max length {1}.")]
        public virtual string EmpCode { get; set; }

        [DataMember]
        [RegularExpression(@"([^'""])*", ErrorMessage = "{0} is invalid.")]
        [StringLength(10, ErrorMessage = "{0} Max length {1}.")]
        public virtual string RateCode { get; set; }

        [DataMember]
        public virtual Nullable<double> Rate { get; set; }
    }
}
