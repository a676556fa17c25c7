/*
 * Stages one bank account line for an employee: sequence, pay method, bank, BSB, account details,
 * amount and a default flag, linked to its parent staged employee.
 */
using System;

namespace EvlaVo.Entities
{
    public class WeStagedEmployeeBank
    {
        public virtual int Id { get; set; }
        public virtual Nullable<long> APIChangeEmployeeId { get; set; }
        public virtual string APIChangeType { get; set; }
        public virtual Nullable<int> Sequence { get; set; }
        public virtual Nullable<int> PayMethod { get; set; }
        public virtual Nullable<long> BankId { get; set; }
        public virtual string Bank { get; set; }
        public virtual string BSB { get; set; }
        public virtual string AccountNo { get; set; }
        public virtual string AccountSuffix { get; set; }
        public virtual string AccountName { get; set; }
        public virtual Nullable<float> Amount { get; set; }
        public virtual bool Default { get; set; }
        /// <summary>
        /// Set together with APIChangeEmployeeId by WeStagedEmployee.AddToBanks.
        /// </summary>
        public virtual WeStagedEmployee StagedEmployee { get; set; }
    }
}
