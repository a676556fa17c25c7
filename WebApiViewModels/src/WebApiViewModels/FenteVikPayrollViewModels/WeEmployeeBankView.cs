/*
 * One bank account an employee is paid into: bank, BSB, account number and name, pay method, an
 * amount, whether it is the default and its place in the sequence of accounts.
 */
using System;

namespace WebApiViewModels.FenteVikPayrollViewModels
{
    public class WeEmployeeBankView
    {
        public virtual int Id { get; set; }
        public virtual string EmployeeNo { get; set; }
        public virtual string Bank { get; set; }
        public virtual string BSB { get; set; }
        public virtual string AccountNo { get; set; }
        public virtual string AccountName { get; set; }
        public virtual string PayMethod { get; set; }
        public virtual Nullable<float> Amount { get; set; }
        public virtual Nullable<bool> Default { get; set; }
        public virtual Nullable<int> Sequence { get; set; }
    }
}
