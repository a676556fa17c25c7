namespace WebApiViewModels.PayrollViewModels
{
    /// <summary>
    /// One addition or deduction of the payroll, as listed a page at a time. NHibernate's
    /// automapping reads its key from idAddDeduct.
    /// </summary>
    public class AddDeductView
    {
        public virtual int idAddDeduct { get; set; }
    }
}
