/*
 * Hands out named SQL command text to callers, mostly by reading each string once from the
 * project's resources and keeping it in a private static field, and in two cases by returning text
 * written inline. Every cached property follows the same steps: test the backing field with
 * string.IsNullOrEmpty, read Properties.Resources on a miss, store the result, and return the
 * field, so later reads skip the resource lookup. Nothing ever clears a field, so a loaded value
 * lasts for the life of the process. The two inline members return an employee query filtered by a
 * list of ids and a setup script that builds a change-tracking table and the triggers that fill
 * it. No two getters share a field, so they can be read in any order.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DorriRex.Utils
{
    /// <summary>
    /// Provides database stored procedures for use by all Controllers.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class ResourceHelper
    {
        //Employee
        private static string _spAPIEmployeeView;
        /// <summary>
        /// Each field in this block caches one resource string for its matching property. It stays
        /// null until that property is first read and is never reset afterwards, so the first value
        /// loaded is the one every later caller sees.
        /// </summary>
        private static string _pvAPIEmployeeDetailView;
        private static string _pvAPIEmployeeLeaveView;
        private static string _spFinaliseGetEmpLeaveBalances;
        private static string _spAPIGetTotalUnprocessedHours;
        private static string _spGetUnpaidLeaveFinaliseBalance;
        private static string _pvAPIEmployeeAddRateView;
        private static string _pvAPIEmployeeSuperContView;
        private static string _spAPIPayAdviceSummaryView;         

        /// <summary>
        /// Backing field for PvAPIPayEvnt0002EmpDeductionItem, whose getter is declared much
        /// further down, inside the PayEvents properties region. A static field without an
        /// initializer can be declared anywhere in the class without changing behaviour.
        /// </summary>
        private static string _pvAPIPayEvnt0002EmpDeductionItem;

        //Employees
        public static string SpAPIEmployeeView
        {
            // On the first read the field is null, so IsNullOrEmpty is true and the resource is
            // loaded and stored. On the second read the field holds text, so the load is skipped
            // and the stored string is returned at once. Every cached property in this class
            // repeats these steps.
            get
            {
                // The miss test is IsNullOrEmpty rather than a plain null check. A resource whose
                // value is empty is therefore never treated as cached: it is fetched again on
                // every read and still comes back empty.
                if (string.IsNullOrEmpty(_spAPIEmployeeView))
                {
                    // No lock surrounds the test and this assignment. Two threads reading for the
                    // first time at once may both fetch the resource and both write the field, and
                    // the later write simply replaces the earlier one.
                    _spAPIEmployeeView = Properties.Resources.spAPIEmployeeView;
                }
                // Strings are immutable, so giving every caller the same cached reference cannot
                // let one caller change what the others receive.
                return _spAPIEmployeeView;
            }
        }

        /// <summary>
        /// Loads and caches the pvAPIEmployeeDetailView resource on first use. The property has
        /// only a getter, so callers cannot replace the text, and this class offers no way to
        /// substitute a different value in tests.
        /// </summary>
        public static string PvAPIEmployeeDetailView
        {
            get
            {
                // If the resource lookup returns null, the field stays null and this condition
                // stays true, so the next read tries the lookup again instead of caching the
                // failure.
                if (string.IsNullOrEmpty(_pvAPIEmployeeDetailView))
                {
                    _pvAPIEmployeeDetailView = Properties.Resources.pvAPIEmployeeDetailView;
                }
                return _pvAPIEmployeeDetailView;
            }
        }
        /// <summary>
        /// Applies the same lazy load to the pvAPIEmployeeLeaveView resource. The property name and
        /// the resource key differ only in the case of the first letter, so renaming one side means
        /// updating the other by hand.
        /// </summary>
        public static string PvAPIEmployeeLeaveView
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIEmployeeLeaveView))
                {
                    _pvAPIEmployeeLeaveView = Properties.Resources.pvAPIEmployeeLeaveView;
                }
                return _pvAPIEmployeeLeaveView;
            }
        }
        /// <summary>
        /// Caches spFinaliseGetEmpLeaveBalances. Because the value is held after the first read,
        /// any later change in the culture Properties.Resources resolves against has no effect on
        /// what this property returns.
        /// </summary>
        public static string SpFinaliseGetEmpLeaveBalances
        {
            get
            {
                if (string.IsNullOrEmpty(_spFinaliseGetEmpLeaveBalances))
                {
                    _spFinaliseGetEmpLeaveBalances = Properties.Resources.spFinaliseGetEmpLeaveBalances;
                }
                return _spFinaliseGetEmpLeaveBalances;
            }
        }

        /// <summary>
        /// Caches the spAPIGetTotalUnprocessedHours resource. The resource is consulted only until
        /// a non-empty value has been stored.
        /// </summary>
        public static string SpAPIGetTotalUnprocessedHours
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIGetTotalUnprocessedHours))
                {
                    _spAPIGetTotalUnprocessedHours = Properties.Resources.spAPIGetTotalUnprocessedHours;
                }
                return _spAPIGetTotalUnprocessedHours;
            }
        }

        /// <summary>
        /// Caches spGetUnpaidLeaveFinaliseBalance. The key is used exactly as spelled, so it must
        /// match the resource entry character for character, including the absence of the API part
        /// that most neighbours carry.
        /// </summary>
        public static string SpGetUnpaidLeaveFinaliseBalance
        {
            get
            {
                if (string.IsNullOrEmpty(_spGetUnpaidLeaveFinaliseBalance))
                {
                    _spGetUnpaidLeaveFinaliseBalance = Properties.Resources.spGetUnpaidLeaveFinaliseBalance;
                }
                return _spGetUnpaidLeaveFinaliseBalance;
            }
        }

        /// <summary>
        /// From here on, most backing fields are declared directly above the property that uses
        /// them, not in the block at the top of the class.
        /// </summary>
        private static string _spAPIEmployeeChangedView;
        /// <summary>
        /// Caches spAPIEmployeeChangedView on the first read and returns the stored text on every
        /// read after that.
        /// </summary>
        public static string SpAPIEmployeeChangedView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIEmployeeChangedView))
                {
                    _spAPIEmployeeChangedView = Properties.Resources.spAPIEmployeeChangedView;
                }
                return _spAPIEmployeeChangedView;
            }
        }
        private static string _pvAPIEmployeeTransactionSummary;
        /// <summary>
        /// Caches pvAPIEmployeeTransactionSummary. The extra space in the declaration has no effect
        /// on the type or the name.
        /// </summary>
        public static string  PvAPIEmployeeTransactionSummary
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIEmployeeTransactionSummary))
                {
                    _pvAPIEmployeeTransactionSummary = Properties.Resources.pvAPIEmployeeTransactionSummary;
                }
                return _pvAPIEmployeeTransactionSummary;
            }
        }
        private static string _pvAPILeaveBalanceExportView;
        /// <summary>
        /// Caches pvAPILeaveBalanceExportView. The Integ and ByFrequency variants below keep their
        /// own fields, so loading this one never loads them.
        /// </summary>
        public static string  PvAPILeaveBalanceExportView
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPILeaveBalanceExportView))
                {
                    _pvAPILeaveBalanceExportView = Properties.Resources.pvAPILeaveBalanceExportView;
                }
                return _pvAPILeaveBalanceExportView;
            }
        }
        private static string _pvAPILeaveBalanceExportIntegView;
        /// <summary>
        /// Caches pvAPILeaveBalanceExportIntegView in a field of its own, separate from the plain
        /// leave balance export text above.
        /// </summary>
        public static string PvAPILeaveBalanceExportIntegView
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPILeaveBalanceExportIntegView))
                {
                    _pvAPILeaveBalanceExportIntegView = Properties.Resources.pvAPILeaveBalanceExportIntegView;
                }
                return _pvAPILeaveBalanceExportIntegView;
            }
        }

        /// <summary>
        /// This field name has an uppercase P after the underscore, unlike the other backing
        /// fields. The getter below uses it exactly as spelled.
        /// </summary>
        private static string _PvAPILeaveBalanceExportByFrequencyView;
        /// <summary>
        /// Caches a resource whose key begins with an uppercase P, while its neighbours use a
        /// lowercase one. Generated resource properties are case-sensitive C# names, so the key
        /// must keep that exact casing.
        /// </summary>
        public static string PvAPILeaveBalanceExportByFrequencyView
        {
            get
            {
                if (string.IsNullOrEmpty(_PvAPILeaveBalanceExportByFrequencyView))
                {
                    _PvAPILeaveBalanceExportByFrequencyView = Properties.Resources.PvAPILeaveBalanceExportByFrequencyView;
                }
                return _PvAPILeaveBalanceExportByFrequencyView;
            }
        }
        
        private static string _spAPIPayAdviceSummaryIdsView;
        /// <summary>
        /// Caches spAPIPayAdviceSummaryIdsView. It is loaded separately from
        /// SpAPIPayAdviceSummaryView further down, and each has its own field and its own
        /// first-read load.
        /// </summary>
        public static string SpAPIPayAdviceSummaryIdsView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIPayAdviceSummaryIdsView))
                {
                    _spAPIPayAdviceSummaryIdsView = Properties.Resources.spAPIPayAdviceSummaryIdsView;
                }
                return _spAPIPayAdviceSummaryIdsView;
            }
        }

        private static string _spAPIEmployeesMatchingPayFrequencyView;
        /// <summary>
        /// Caches spAPIEmployeesMatchingPayFrequencyView and returns it unchanged. Any parameters
        /// the text contains are bound by the caller, not here.
        /// </summary>
        public static string SpAPIEmployeesMatchingPayFrequencyView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIEmployeesMatchingPayFrequencyView))
                {
                    _spAPIEmployeesMatchingPayFrequencyView = Properties.Resources.spAPIEmployeesMatchingPayFrequencyView;
                }
                return _spAPIEmployeesMatchingPayFrequencyView;
            }
        }

        private static string _spAPIEmployeeLeaveBalancesChangedSinceView;
        /// <summary>
        /// Caches spAPIEmployeeLeaveBalancesChangedSinceView on first access and serves the stored
        /// copy afterwards.
        /// </summary>
        public static string SpAPIEmployeeLeaveBalancesChangedSinceView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIEmployeeLeaveBalancesChangedSinceView))
                {
                    _spAPIEmployeeLeaveBalancesChangedSinceView = Properties.Resources.spAPIEmployeeLeaveBalancesChangedSinceView;
                }
                return _spAPIEmployeeLeaveBalancesChangedSinceView;
            }
        }
        private static string _spAPIPayAdviceSummaryIdsAfterChangedSinceView;
        /// <summary>
        /// Caches spAPIPayAdviceSummaryIdsAfterChangedSinceView. Like every getter here, it only
        /// returns text and runs nothing against a database.
        /// </summary>
        public static string SpAPIPayAdviceSummaryIdsAfterChangedSinceView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIPayAdviceSummaryIdsAfterChangedSinceView))
                {
                    _spAPIPayAdviceSummaryIdsAfterChangedSinceView = Properties.Resources.spAPIPayAdviceSummaryIdsAfterChangedSinceView;
                }
                return _spAPIPayAdviceSummaryIdsAfterChangedSinceView;
            }
        }
        private static string _spAPISinglePayAdviceSummaryView;
        /// <summary>
        /// Caches spAPISinglePayAdviceSummaryView, loading it from the resources only while the
        /// field is still null or empty.
        /// </summary>
        public static string SpAPISinglePayAdviceSummaryView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPISinglePayAdviceSummaryView))
                {
                    _spAPISinglePayAdviceSummaryView = Properties.Resources.spAPISinglePayAdviceSummaryView;
                }
                return _spAPISinglePayAdviceSummaryView;
            }
        }

        private static string _spAPISinglePayAdviceSummaryByParamsView;
        /// <summary>
        /// Caches spAPISinglePayAdviceSummaryByParamsView, independently of the single pay advice
        /// summary text above.
        /// </summary>
        public static string SpAPISinglePayAdviceSummaryByParamsView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPISinglePayAdviceSummaryByParamsView))
                {
                    _spAPISinglePayAdviceSummaryByParamsView = Properties.Resources.spAPISinglePayAdviceSummaryByParamsView;
                }
                return _spAPISinglePayAdviceSummaryByParamsView;
            }
        }
        /// <summary>
        /// Reads and writes _spAPIPayAdvicePDFView, which is declared after this property. C# lets
        /// a member use a static field declared later, and since these fields have no initializers,
        /// the order of declaration changes nothing at run time.
        /// </summary>
        public static string SpAPIPayAdvicePDFView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIPayAdvicePDFView))
                {
                    _spAPIPayAdvicePDFView = Properties.Resources.spAPIPayAdvicePDFView;
                }
                return _spAPIPayAdvicePDFView;
            }
        }
        /// <summary>
        /// Caches spAPIPayAdvicePDFIdsView in a field declared in the block after these properties.
        /// </summary>
        public static string SpAPIPayAdvicePDFIdsView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIPayAdvicePDFIdsView))
                {
                    _spAPIPayAdvicePDFIdsView = Properties.Resources.spAPIPayAdvicePDFIdsView;
                }
                return _spAPIPayAdvicePDFIdsView;
            }
        }
        /// <summary>
        /// Caches spAPIPayAdvicePDFDetailsAfterChangedSinceView, with the field declared further
        /// down.
        /// </summary>
        public static string SpAPIPayAdvicePDFDetailsAfterChangedSinceView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIPayAdvicePDFDetailsAfterChangedSinceView))
                {
                    _spAPIPayAdvicePDFDetailsAfterChangedSinceView = Properties.Resources.spAPIPayAdvicePDFDetailsAfterChangedSinceView;
                }
                return _spAPIPayAdvicePDFDetailsAfterChangedSinceView;
            }
        }

        /// <summary>
        /// The backing field, _spAPIPayPeriodDetailsView, is declared inside the PayEvents
        /// procedures region below, not beside the other pay advice fields.
        /// </summary>
        public static string SpAPIPayPeriodDetailsView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIPayPeriodDetailsView))
                {
                    _spAPIPayPeriodDetailsView = Properties.Resources.spAPIPayPeriodDetailsView;
                }
                return _spAPIPayPeriodDetailsView;
            }
        }

        /// <summary>
        /// Caches spAPISinglePayAdvicePDFChangedBy. This key lacks the View suffix most neighbours
        /// carry and is used as spelled.
        /// </summary>
        public static string SpAPISinglePayAdvicePDFChangedBy
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPISinglePayAdvicePDFChangedBy))
                {
                    _spAPISinglePayAdvicePDFChangedBy = Properties.Resources.spAPISinglePayAdvicePDFChangedBy;
                }
                return _spAPISinglePayAdvicePDFChangedBy;
            }
        }
        /// <summary>
        /// Caches spAPISinglePayAdvicePDFView on the first read.
        /// </summary>
        public static string SpAPISinglePayAdvicePDFView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPISinglePayAdvicePDFView))
                {
                    _spAPISinglePayAdvicePDFView = Properties.Resources.spAPISinglePayAdvicePDFView;
                }
                return _spAPISinglePayAdvicePDFView;
            }
        }
        /// <summary>
        /// Backing fields for the five pay advice PDF properties above. Each starts null and is
        /// written only by its own getter.
        /// </summary>
        private static string _spAPISinglePayAdvicePDFChangedBy;
        private static string _spAPISinglePayAdvicePDFView;
        private static string _spAPIPayAdvicePDFView;
        private static string _spAPIPayAdvicePDFIdsView;
        private static string _spAPIPayAdvicePDFDetailsAfterChangedSinceView;

        #region Procedures for PayEvents
        /// <summary>
        /// Backing field for SpAPIPayPeriodDetailsView, declared well after the property that reads
        /// it.
        /// </summary>
        private static string _spAPIPayPeriodDetailsView;

        /// <summary>
        /// The fields from here through the end of the region cache the resources behind the
        /// properties that follow. Each field is written only by its own getter.
        /// </summary>
        private static string _pvAPIEmployeeView;
        private static string _pvAPIEmployeeEmailView;
        private static string _pvAPIEmployeeAddDedView;
        private static string _pvAPIEmployeeBankView;
        private static string _pvAPITfnd0003TfnDecView;
        private static string _pvAPITfnd0003PayrollCompanyView;
        private static string _spAPIAllPaymentSummaryDataView;
        private static string _spAPIPaymentSummaryDataPDFIdsView;
        private static string _spAPIPaymentSummaryPDFView;
        private static string _spAPISinglePaymentSummaryPDFView;

        /// <summary>
        /// Cache fields for the six PayEvnt0003 properties, one per resource.
        /// </summary>
        private static string _pvAPIPayEvnt0003EmpByLocation;
        private static string _pvAPIPayEvnt0003EmpEtp;
        private static string _pvAPIPayEvnt0003;
        private static string _pvAPIPayEvnt0003Emp;
        private static string _pvAPIPayEvnt0003EmpDeductionItem;
        private static string _pvAPIPayEvnt0003EmpAllowanceItem;

        /// <summary>
        /// Cache fields for five of the six PayEvnt0002 properties. The sixth, for the deduction
        /// item, is declared near the top of the class.
        /// </summary>
        private static string _pvAPIPayEvnt0002;
        private static string _pvAPIPayEvnt0002EmpByLocation;
        private static string _pvAPIPayEvnt0002Emp;
        private static string _pvAPIPayEvnt0002EmpEtp;

        private static string _pvAPIPayEvnt0002EmpAllowanceItem;
        #endregion

        #region Properties for PayEvents

        /// <summary>
        /// Caches pvAPIPayEvnt0002EmpAllowanceItem, loaded only when this property itself is read.
        /// </summary>
        public static string PvAPIPayEvnt0002EmpAllowanceItem
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0002EmpAllowanceItem))
                {
                    _pvAPIPayEvnt0002EmpAllowanceItem = Properties.Resources.pvAPIPayEvnt0002EmpAllowanceItem;
                }
                return _pvAPIPayEvnt0002EmpAllowanceItem;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0002EmpEtp. Its field is named _pvAPIPayEvnt0002EmpEtp and sits in
        /// the region above.
        /// </summary>
        public static string PvAPIPayEvnt0002EmpEtp
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0002EmpEtp))
                {
                    _pvAPIPayEvnt0002EmpEtp = Properties.Resources.pvAPIPayEvnt0002EmpEtp;
                }
                return _pvAPIPayEvnt0002EmpEtp;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0002Emp. Reading it does not load any of the other PayEvnt0002
        /// variants.
        /// </summary>
        public static string PvAPIPayEvnt0002Emp
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0002Emp))
                {
                    _pvAPIPayEvnt0002Emp = Properties.Resources.pvAPIPayEvnt0002Emp;
                }
                return _pvAPIPayEvnt0002Emp;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0002EmpByLocation on first use.
        /// </summary>
        public static string PvAPIPayEvnt0002EmpByLocation
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0002EmpByLocation))
                {
                    _pvAPIPayEvnt0002EmpByLocation = Properties.Resources.pvAPIPayEvnt0002EmpByLocation;
                }
                return _pvAPIPayEvnt0002EmpByLocation;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0002, which is kept in a separate field from its Emp, EmpByLocation,
        /// EmpEtp, allowance and deduction variants.
        /// </summary>
        public static string PvAPIPayEvnt0002
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0002))
                {
                    _pvAPIPayEvnt0002 = Properties.Resources.pvAPIPayEvnt0002;
                }
                return _pvAPIPayEvnt0002;
            }
        }

        /// <summary>
        /// Caches pvAPIPayEvnt0003EmpAllowanceItem. This begins the PayEvnt0003 group of six
        /// properties, each backed by a field declared in the region above.
        /// </summary>
        public static string PvAPIPayEvnt0003EmpAllowanceItem
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0003EmpAllowanceItem))
                {
                    _pvAPIPayEvnt0003EmpAllowanceItem = Properties.Resources.pvAPIPayEvnt0003EmpAllowanceItem;
                }
                return _pvAPIPayEvnt0003EmpAllowanceItem;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0003EmpDeductionItem.
        /// </summary>
        public static string PvAPIPayEvnt0003EmpDeductionItem
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0003EmpDeductionItem))
                {
                    _pvAPIPayEvnt0003EmpDeductionItem = Properties.Resources.pvAPIPayEvnt0003EmpDeductionItem;
                }
                return _pvAPIPayEvnt0003EmpDeductionItem;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0003EmpEtp.
        /// </summary>
        public static string PvAPIPayEvnt0003EmpEtp
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0003EmpEtp))
                {
                    _pvAPIPayEvnt0003EmpEtp = Properties.Resources.pvAPIPayEvnt0003EmpEtp;
                }
                return _pvAPIPayEvnt0003EmpEtp;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0003Emp, loaded on first read only.
        /// </summary>
        public static string PvAPIPayEvnt0003Emp
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0003Emp))
                {
                    _pvAPIPayEvnt0003Emp = Properties.Resources.pvAPIPayEvnt0003Emp;
                }
                return _pvAPIPayEvnt0003Emp;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0003EmpByLocation.
        /// </summary>
        public static string PvAPIPayEvnt0003EmpByLocation
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0003EmpByLocation))
                {
                    _pvAPIPayEvnt0003EmpByLocation = Properties.Resources.pvAPIPayEvnt0003EmpByLocation;
                }
                return _pvAPIPayEvnt0003EmpByLocation;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0003, the last of its group of six.
        /// </summary>
        public static string PvAPIPayEvnt0003
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0003))
                {
                    _pvAPIPayEvnt0003 = Properties.Resources.pvAPIPayEvnt0003;
                }
                return _pvAPIPayEvnt0003;
            }
        }

        /// <summary>
        /// Caches spAPISinglePaymentSummaryPDFView. Its field is declared among the PayEvents
        /// fields, although the name has no PayEvnt part.
        /// </summary>
        public static string SpAPISinglePaymentSummaryPDFView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPISinglePaymentSummaryPDFView))
                {
                    _spAPISinglePaymentSummaryPDFView = Properties.Resources.spAPISinglePaymentSummaryPDFView;
                }
                return _spAPISinglePaymentSummaryPDFView;
            }
        }
        /// <summary>
        /// Caches spAPIPaymentSummaryPDFView, independently of the single-record variant above.
        /// </summary>
        public static string SpAPIPaymentSummaryPDFView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIPaymentSummaryPDFView))
                {
                    _spAPIPaymentSummaryPDFView = Properties.Resources.spAPIPaymentSummaryPDFView;
                }
                return _spAPIPaymentSummaryPDFView;
            }
        }

        /// <summary>
        /// Caches spAPIPaymentSummaryDataPDFIdsView.
        /// </summary>
        public static string SpAPIPaymentSummaryDataPDFIdsView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIPaymentSummaryDataPDFIdsView))
                {
                    _spAPIPaymentSummaryDataPDFIdsView = Properties.Resources.spAPIPaymentSummaryDataPDFIdsView;
                }
                return _spAPIPaymentSummaryDataPDFIdsView;
            }
        }
        /// <summary>
        /// Caches spAPIAllPaymentSummaryDataView.
        /// </summary>
        public static string SpAPIAllPaymentSummaryDataView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIAllPaymentSummaryDataView))
                {
                    _spAPIAllPaymentSummaryDataView = Properties.Resources.spAPIAllPaymentSummaryDataView;
                }
                return _spAPIAllPaymentSummaryDataView;
            }
        }
        /// <summary>
        /// Caches pvAPITfnd0003PayrollCompanyView. The key is used exactly as spelled.
        /// </summary>
        public static string PvAPITfnd0003PayrollCompanyView
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPITfnd0003PayrollCompanyView))
                {
                    _pvAPITfnd0003PayrollCompanyView = Properties.Resources.pvAPITfnd0003PayrollCompanyView;
                }
                return _pvAPITfnd0003PayrollCompanyView;
            }
        }
        /// <summary>
        /// Caches pvAPITfnd0003TfnDecView in its own field, separate from the payroll company text
        /// above.
        /// </summary>
        public static string PvAPITfnd0003TfnDecView
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPITfnd0003TfnDecView))
                {
                    _pvAPITfnd0003TfnDecView = Properties.Resources.pvAPITfnd0003TfnDecView;
                }
                return _pvAPITfnd0003TfnDecView;
            }
        }
        /// <summary>
        /// Caches pvAPIEmployeeBankView. Although it is an employee view, its field is declared in
        /// the PayEvents region.
        /// </summary>
        public static string PvAPIEmployeeBankView
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIEmployeeBankView))
                {
                    _pvAPIEmployeeBankView = Properties.Resources.pvAPIEmployeeBankView;
                }
                return _pvAPIEmployeeBankView;
            }
        }
        /// <summary>
        /// Caches pvAPIEmployeeAddDedView on first read.
        /// </summary>
        public static string PvAPIEmployeeAddDedView
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIEmployeeAddDedView))
                {
                    _pvAPIEmployeeAddDedView = Properties.Resources.pvAPIEmployeeAddDedView;
                }
                return _pvAPIEmployeeAddDedView;
            }
        }
        /// <summary>
        /// Caches pvAPIEmployeeEmailView.
        /// </summary>
        public static string PvAPIEmployeeEmailView
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIEmployeeEmailView))
                {
                    _pvAPIEmployeeEmailView = Properties.Resources.pvAPIEmployeeEmailView;
                }
                return _pvAPIEmployeeEmailView;
            }
        }
        /// <summary>
        /// Caches pvAPIEmployeeAddRateView. Its backing field is in the employee block at the top
        /// of the class, not in this region.
        /// </summary>
        public static string PvAPIEmployeeAddRateView
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIEmployeeAddRateView))
                {
                    _pvAPIEmployeeAddRateView = Properties.Resources.pvAPIEmployeeAddRateView;
                }
                return _pvAPIEmployeeAddRateView;
            }
        }

        /// <summary>
        /// Caches pvAPIEmployeeSuperContView, which is also backed by a field from the top block.
        /// </summary>
        public static string PvAPIEmployeeSuperContView
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIEmployeeSuperContView))
                {
                    _pvAPIEmployeeSuperContView = Properties.Resources.pvAPIEmployeeSuperContView;
                }
                return _pvAPIEmployeeSuperContView;
            }
        }

        /// <summary>
        /// Caches spAPIPayAdviceSummaryView. Its field is declared at the top of the class, well
        /// away from the related pay advice properties earlier in the file.
        /// </summary>
        public static string SpAPIPayAdviceSummaryView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIPayAdviceSummaryView))
                {
                    _spAPIPayAdviceSummaryView = Properties.Resources.spAPIPayAdviceSummaryView;
                }
                return _spAPIPayAdviceSummaryView;
            }
        }        
        
        /// <summary>
        /// Caches pvAPIPayEvnt0002EmpDeductionItem, the one PayEvnt0002 property whose field is
        /// declared near the start of the class.
        /// </summary>
        public static string PvAPIPayEvnt0002EmpDeductionItem
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0002EmpDeductionItem))
                {
                    _pvAPIPayEvnt0002EmpDeductionItem = Properties.Resources.pvAPIPayEvnt0002EmpDeductionItem;
                }
                return _pvAPIPayEvnt0002EmpDeductionItem;
            }
        }

        /// <summary>
        /// Caches pvAPIEmployeeView. It is a different resource and field from SpAPIEmployeeView at
        /// the top, despite the similar name.
        /// </summary>
        public static string PvAPIEmployeeView
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIEmployeeView))
                {
                    _pvAPIEmployeeView = Properties.Resources.pvAPIEmployeeView;
                }
                return _pvAPIEmployeeView;
            }
        }
        #endregion
        #region Procedures for Efficient Employee Export

        /// <summary>
        /// Returns inline SQL instead of a cached resource, so there is no backing field. A string
        /// literal is interned, so every read returns the same text without building anything. Rows
        /// are ordered by idEmployee. The staged-employee join matches only when the reference
        /// number is non-null and non-empty, the source value is 5, and an implement timestamp is
        /// set; otherwise bOnBoarding is NULL. If more than one staged row matches an employee,
        /// that employee is returned once per match, so callers keying on id must expect repeats.
        /// </summary>
        public static string SpAPIEmployeeChangedViewByIds
        {
            // The caller must bind two parameters. @UDF is returned unchanged in every row as
            // cUserDefinedFields. @pIds is the set of employee ids to return. T-SQL only accepts
            // IN followed by a parenthesised list or a subquery, so @pIds has to be expanded into
            // such a list by the data layer before the text reaches the server.
            get
            {
                // Every join is a left join, so an employee with no matching title, gender, state,
                // country, email or other lookup row still appears, with NULL in those columns.
                // The Aboriginal and Torres Strait CASE has no ELSE, so a code outside 0 to 5
                // comes back NULL. cEmailType is Work only when iEmailType is 0; when no default
                // email row matches, the comparison with NULL is not true and the row gets
                // Personal. dTerminationDate is NULL whenever bTerminated is 0.
                return @"
                    select     
	                    E.idEmployee, 
	                    E.cEmpCode,  
	                    E.cSurname,   
                        E.cFirstName,    
                        T.cTitle,   
                        G.cGender,   
                        MS.cMaritalStatus,   
                        E.dDateOfBirth,   
                        E.dHiredDate, 
                        E.cMiddleName 'cMiddleName',
	                    E.cPreferredName 'cPreferredName',
        		                    case E.iAboriginalTorresStrait   
			                    when 0 then 'Unknown'  
			                    when 1 then 'Both'  
			                    when 2 then 'Neither'  
			                    when 3 then 'Declined'   
			                    when 4 then 'Aboriginal'  
		                    when 5 then 'Islander'  
		                    end 'cAboriginalTorresStrait',   
	                    E.cAddress1 'cStreet',   
	                    E.cAddress2 'cSuburbCity',   
	                    PHS.cStateCode 'cState',   
	                    E.cPostCode 'cPostcode',   
	                    PHC.cCountryName 'cCountry',   
	                    E.cPostalAdd1 'cPostalStreet',   
	                    E.cPostalAdd2 'cPostalSuburbCity',   
	                    POS.cStateCode 'cPostalState',   
	                    E.cPostalPostalCode 'cPostalPostcode',   
	                    POC.cCountryName 'cPostalCountry',   
	                    E.cTelephone1,   
	                    E.cTelephone2,   
                        EA.cEmail 'cDefaultEmail',   
                        PG.cCode 'cPayrollCompany',   
                        PF.cCode 'cPayFrequency',   
                        L.cLocation,   
                        PP.cPayPoint,   
                        WC.cCode 'cWorkersCompCode',   
	                    JC.cJobClassification,   
	                    EA.bEmailPayslips 'bEmailUsedForPayslips',
	                    EA.bEmailPaymentSummaries 'bEmailUsedForPaymentSummaries',
	                    'cEmailType' = CASE WHEN EA.iEmailType = 0 THEN 'Work' ELSE 'Personal' END,
                        @UDF as cUserDefinedFields,
                        E.cReferenceNumber,
	                    SE.bOnBoarding,
	                    E.bIsAnnualisedSalary,
	                    E.dAnnualisedAnniversaryDate,
	                    CASE WHEN E.bTerminated = 0 THEN NULL ELSE E.dTerminationDate END as dTerminationDate,
	                    E.bTerminated
                    from _iptblEmployee E
                    left Join _iptblTitle T ON E.iTitleID = T.idTitle  
                    left Join _iptblGender G ON E.iGenderID = G.idGender   
                    left Join _iptblMaritalStatus MS ON E.iMaritalStatusID = MS.idMaritalStatus 
                    left join _iptblPayerGroups PG on E.iPayerGroupID = PG.idPayer 
                    left Join _btblState PHS ON E.iStateID = PHS.idState   
                    left Join _btblState POS ON E.iPostalStateID = POS.idState    
                    left Join _rtblCountry PHC ON E.iCountryID = PHC.idCountry    
                    left Join _rtblCountry POC ON E.iPostalCountryID = POC.idCountry    
                    left join _iptblLocations L ON E.iLocationID = L.idLocation   
                    left join _iptblEmploymentTypes ET ON E.iEmploymentTypeID = ET.idEmploymentType   
                    left join _iptblPayPoints PP ON E.iPayPointID = PP.idPayPoint   
                    left join _iptblEmployeeEmail EA ON E.idEmployee = EA.iEmployeeID and E.iDefaultEmail = EA.idEmail   
                    left join _iptblCostAccounts CA ON CA.idCostAccount = E.iDefaultCostAccount   
                    left join _iptblTerminationReason TR on TR.idTerminationReason = E.iTerminationReasonID   
                    left join _iptblPayFrequencies PF ON E.iPayFrequencyID = PF.idPayFrequency   
                    left join _iptblContractHours CH on CH.idContractHours = E.iContractHoursID    
                    left join _iptblPayMethod PM ON PM.idPayMethod = E.iPayMethodID   
                    left join _iptblWorkmansComp WC on WC.idWorkmansComp = E.iWorkmansCompID 
                    left join _iptblJobClassification JC on JC.idJobClassification = E.iJobClassificationID    
                    left join _iptblStagedEmployee SE on (SE.cReferenceNumber = E.cReferenceNumber and SE.cReferenceNumber is not NULL 
							                    and SE.cReferenceNumber <> '' and SE.iSource = 5 and SE.dImplementTimeStamp is not NULL)
                    where E.idEmployee in @pIds
                    order by idEmployee";
            }
        }

        /// <summary>
        /// Returns an inline, uncached T-SQL setup script that creates _iptblEmployeesChanged and
        /// four triggers that record when an employee's data last changed. Every step is guarded by
        /// an existence check on sys.objects, sys.indexes or sys.triggers, so running it again
        /// keeps the existing objects. The primary key on iEmployeeID allows one row per employee.
        /// The index on dDateChanged, then iEmployeeID, serves lookups by change time. The
        /// super-fund trigger uses a full outer join of inserted and deleted, so inserts, updates
        /// and deletes all appear, takes the employee id from whichever side exists, and counts
        /// only changes to fund, membership number or date joined.
        /// </summary>
        public static string SpEmployeeChangeSince
        {
            // CREATE TRIGGER must be the first statement in its batch, so each trigger body is
            // passed to sp_executesql, which lets it sit under an IF. Quotes inside the bodies are
            // doubled because each body is itself an N'...' literal. An IF governs only the next
            // statement, so every ALTER TABLE ... ENABLE TRIGGER runs on each execution and
            // re-enables a disabled trigger. The leave trigger fires on insert and delete, marks
            // every affected employee without comparing columns, and its UNION removes repeated
            // ids. The pay-class trigger marks every employee whose iPayClassID matches an
            // inserted or deleted class, which covers updates too.
            get
            {
                // The _iptblEmployee trigger fires on insert and update and compares each inserted
                // row with its deleted counterpart over a fixed column list; tracking a new column
                // means adding it to all four copies of that list. Deleted values are wrapped in
                // isnull with 0 or an empty literal, so on an insert, where deleted has no rows, a
                // row counts as changed when any listed value differs from that fallback. The
                // trigger first refreshes dDateChanged for employees already tracked, then inserts
                // rows for untracked ones, and the NOT IN filter keeps the primary key unique.
                return @"IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[_iptblEmployeesChanged]') AND type in (N'U'))
                BEGIN
	                CREATE TABLE [dbo].[_iptblEmployeesChanged](
		                [iEmployeeID] [int] NOT NULL,
		                [dDateChanged] [datetime] NOT NULL,
	                CONSTRAINT [PK__iptblEmployeesChanged] PRIMARY KEY CLUSTERED 
	                (
		                [iEmployeeID] ASC
	                )
	                ) ON [PRIMARY]
                END

                IF NOT EXISTS (SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID(N'[dbo].[_iptblEmployeesChanged]') AND name = N'_iptblEmployeesChanged_DateChanged')
                CREATE NONCLUSTERED INDEX [_iptblEmployeesChanged_DateChanged] ON [dbo].[_iptblEmployeesChanged]
                (
	                [dDateChanged] ASC,
	                [iEmployeeID] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]

                IF NOT EXISTS (SELECT * FROM sys.triggers WHERE object_id = OBJECT_ID(N'[dbo].[trEmpChanges__iptblEmployee]'))
                EXEC dbo.sp_executesql @statement = N'
	                create trigger [dbo].[trEmpChanges__iptblEmployee] on [dbo].[_iptblEmployee] for insert, update as
	                if exists 
	                (
		                select i.idEmployee 
		                from inserted i 
		                left join deleted d on d.idEmployee = i.idEmployee
		                where (i.idEmployee in (select iEmployeeID from _iptblEmployeesChanged))
		                and (i.iPayerGroupID <> isnull(d.iPayerGroupID,0) or
			                i.cEmpCode <> isnull(d.cEmpCode,'''') or
			                i.dHiredDate <> isnull(d.dHiredDate,0) or
			                i.dTerminationDate <> isnull(d.dTerminationDate,0) or
                            i.bTerminated <> isnull(d.bTerminated,0) or
                            i.cTaxScaleCode <> isnull(d.cTaxScaleCode,'''') or
			                i.iEmploymentTypeID <> isnull(d.iEmploymentTypeID,0) or
			                i.iJobClassificationID <> isnull(d.iJobClassificationID,0) or
			                i.iDefaultCostAccount <> isnull(d.iDefaultCostAccount,0) or
			                i.iLocationID <> isnull(d.iLocationID,0) or
			                i.iPayPointID <> isnull(d.iPayPointID,0) or
			                i.iPayClassID <> isnull(d.iPayClassID,0) or
			                i.bAusResident <> isnull(d.bAusResident,0) or
			                i.bWorkingHolidayMaker <> isnull(d.bWorkingHolidayMaker,0) or
			                i.iHecsSfssDebt <> isnull(d.iHecsSfssDebt,0) or
			                i.iNumberChildren <> isnull(d.iNumberChildren,0) or
			                i.fNormalHours <> isnull(d.fNormalHours,0) or
			                i.fYearlySalary <> isnull(d.fYearlySalary,0) or
			                i.fNormalRate <> isnull(d.fNormalRate,0) or
			                i.cTFN <> isnull(d.cTFN,'''')  or
			                i.bNZSpecifySLRate <> isnull(d.bNZSpecifySLRate,0) or
			                i.bNZStudentLoan <> isnull(d.bNZStudentLoan,0) or
			                i.bNZStudentLoanCIR <> isnull(d.bNZStudentLoanCIR,0) or
			                i.bNZStudentLoanBOR <> isnull(d.bNZStudentLoanBOR,0) or
			                i.fNZStudentLoanTaxRate <> isnull(d.fNZStudentLoanTaxRate,0) or
			                i.fNZStudentLoanCIRTaxRate <> isnull(d.fNZStudentLoanCIRTaxRate,0) or
			                i.fNZStudentLoanBORTaxRate <> isnull(d.fNZStudentLoanBORTaxRate,0) or
			                i.iNZStudentLoanBORType <> isnull(d.iNZStudentLoanBORType,0))
	                )
                    begin
	                    update _iptblEmployeesChanged 
	                        set dDateChanged = getdate() 
	                        from _iptblEmployeesChanged EC
	                        join inserted i on i.idEmployee = EC.iEmployeeID
	                        left join deleted d on d.idEmployee = i.idEmployee
	                        where (i.iPayerGroupID <> isnull(d.iPayerGroupID,0) or
			                    i.cEmpCode <> isnull(d.cEmpCode,'''') or
			                    i.dHiredDate <> isnull(d.dHiredDate,0) or
			                    i.dTerminationDate <> isnull(d.dTerminationDate,0) or
                                i.bTerminated <> isnull(d.bTerminated,0) or
                                i.cTaxScaleCode <> isnull(d.cTaxScaleCode,'''') or
			                    i.iEmploymentTypeID <> isnull(d.iEmploymentTypeID,0) or
			                    i.iJobClassificationID <> isnull(d.iJobClassificationID,0) or
			                    i.iDefaultCostAccount <> isnull(d.iDefaultCostAccount,0) or
			                    i.iLocationID <> isnull(d.iLocationID,0) or
			                    i.iPayPointID <> isnull(d.iPayPointID,0) or
			                    i.iPayClassID <> isnull(d.iPayClassID,0) or
			                    i.bAusResident <> isnull(d.bAusResident,0) or
			                    i.bWorkingHolidayMaker <> isnull(d.bWorkingHolidayMaker,0) or
			                    i.iHecsSfssDebt <> isnull(d.iHecsSfssDebt,0) or
			                    i.iNumberChildren <> isnull(d.iNumberChildren,0) or
			                    i.fNormalHours <> isnull(d.fNormalHours,0) or
			                    i.fYearlySalary <> isnull(d.fYearlySalary,0) or
			                    i.fNormalRate <> isnull(d.fNormalRate,0) or
			                    i.cTFN <> isnull(d.cTFN,'''') or
			                    i.bNZSpecifySLRate <> isnull(d.bNZSpecifySLRate,0) or
			                    i.bNZStudentLoan <> isnull(d.bNZStudentLoan,0) or
			                    i.bNZStudentLoanCIR <> isnull(d.bNZStudentLoanCIR,0) or
			                    i.bNZStudentLoanBOR <> isnull(d.bNZStudentLoanBOR,0) or
			                    i.fNZStudentLoanTaxRate <> isnull(d.fNZStudentLoanTaxRate,0) or
			                    i.fNZStudentLoanCIRTaxRate <> isnull(d.fNZStudentLoanCIRTaxRate,0) or
			                    i.fNZStudentLoanBORTaxRate <> isnull(d.fNZStudentLoanBORTaxRate,0) or
			                    i.iNZStudentLoanBORType <> isnull(d.iNZStudentLoanBORType,0));
	                end
	                if exists
	                (
		                select * 
		                from inserted i 
		                left join deleted d on d.idEmployee = i.idEmployee
		                where (i.idEmployee not in (select iEmployeeID from _iptblEmployeesChanged))
		                and (i.iPayerGroupID <> isnull(d.iPayerGroupID,0) or
			                i.cEmpCode <> isnull(d.cEmpCode,'''') or
			                i.dHiredDate <> isnull(d.dHiredDate,0) or
			                i.dTerminationDate <> isnull(d.dTerminationDate,0) or
                            i.bTerminated <> isnull(d.bTerminated,0) or
                            i.cTaxScaleCode <> isnull(d.cTaxScaleCode,'''') or
			                i.iEmploymentTypeID <> isnull(d.iEmploymentTypeID,0) or
			                i.iJobClassificationID <> isnull(d.iJobClassificationID,0) or
			                i.iDefaultCostAccount <> isnull(d.iDefaultCostAccount,0) or
			                i.iLocationID <> isnull(d.iLocationID,0) or
			                i.iPayPointID <> isnull(d.iPayPointID,0) or
			                i.iPayClassID <> isnull(d.iPayClassID,0) or
			                i.bAusResident <> isnull(d.bAusResident,0) or
			                i.bWorkingHolidayMaker <> isnull(d.bWorkingHolidayMaker,0) or
			                i.iHecsSfssDebt <> isnull(d.iHecsSfssDebt,0) or
			                i.iNumberChildren <> isnull(d.iNumberChildren,0) or
			                i.fNormalHours <> isnull(d.fNormalHours,0) or
			                i.fYearlySalary <> isnull(d.fYearlySalary,0) or
			                i.fNormalRate <> isnull(d.fNormalRate,0) or
			                i.cTFN <> isnull(d.cTFN,'''') or
			                i.bNZSpecifySLRate <> isnull(d.bNZSpecifySLRate,0) or
			                i.bNZStudentLoan <> isnull(d.bNZStudentLoan,0) or
			                i.bNZStudentLoanCIR <> isnull(d.bNZStudentLoanCIR,0) or
			                i.bNZStudentLoanBOR <> isnull(d.bNZStudentLoanBOR,0) or
			                i.fNZStudentLoanTaxRate <> isnull(d.fNZStudentLoanTaxRate,0) or
			                i.fNZStudentLoanCIRTaxRate <> isnull(d.fNZStudentLoanCIRTaxRate,0) or
			                i.fNZStudentLoanBORTaxRate <> isnull(d.fNZStudentLoanBORTaxRate,0) or
			                i.iNZStudentLoanBORType <> isnull(d.iNZStudentLoanBORType,0))
	                )
	                begin
	                    insert into _iptblEmployeesChanged (iEmployeeID, dDateChanged) 
	                    select i.idEmployee, getdate()
	                    from inserted i
	                    left join deleted d on d.idEmployee = i.idEmployee
	                    where i.idEmployee not in (select iEmployeeID from _iptblEmployeesChanged)
	                    and (i.iPayerGroupID <> isnull(d.iPayerGroupID,0) or
			                i.cEmpCode <> isnull(d.cEmpCode,'''') or
			                i.dHiredDate <> isnull(d.dHiredDate,0) or
			                i.dTerminationDate <> isnull(d.dTerminationDate,0) or
                            i.bTerminated <> isnull(d.bTerminated,0) or
                            i.cTaxScaleCode <> isnull(d.cTaxScaleCode,'''') or
			                i.iEmploymentTypeID <> isnull(d.iEmploymentTypeID,0) or
			                i.iJobClassificationID <> isnull(d.iJobClassificationID,0) or
			                i.iDefaultCostAccount <> isnull(d.iDefaultCostAccount,0) or
			                i.iLocationID <> isnull(d.iLocationID,0) or
			                i.iPayPointID <> isnull(d.iPayPointID,0) or
			                i.iPayClassID <> isnull(d.iPayClassID,0) or
			                i.bAusResident <> isnull(d.bAusResident,0) or
			                i.bWorkingHolidayMaker <> isnull(d.bWorkingHolidayMaker,0) or
			                i.iHecsSfssDebt <> isnull(d.iHecsSfssDebt,0) or
			                i.iNumberChildren <> isnull(d.iNumberChildren,0) or
			                i.fNormalHours <> isnull(d.fNormalHours,0) or
			                i.fYearlySalary <> isnull(d.fYearlySalary,0) or
			                i.fNormalRate <> isnull(d.fNormalRate,0) or
			                i.cTFN <> isnull(d.cTFN,'''') or
			                i.bNZSpecifySLRate <> isnull(d.bNZSpecifySLRate,0) or
			                i.bNZStudentLoan <> isnull(d.bNZStudentLoan,0) or
			                i.bNZStudentLoanCIR <> isnull(d.bNZStudentLoanCIR,0) or
			                i.bNZStudentLoanBOR <> isnull(d.bNZStudentLoanBOR,0) or
			                i.fNZStudentLoanTaxRate <> isnull(d.fNZStudentLoanTaxRate,0) or
			                i.fNZStudentLoanCIRTaxRate <> isnull(d.fNZStudentLoanCIRTaxRate,0) or
			                i.fNZStudentLoanBORTaxRate <> isnull(d.fNZStudentLoanBORTaxRate,0) or
			                i.iNZStudentLoanBORType <> isnull(d.iNZStudentLoanBORType,0));
	                end
	                '
                    ALTER TABLE [dbo].[_iptblEmployee] ENABLE TRIGGER [trEmpChanges__iptblEmployee]                       

                IF NOT EXISTS (SELECT * FROM sys.triggers WHERE object_id = OBJECT_ID(N'[dbo].[trEmpChanges__iptblEmployeeSuperFunds]'))                        
                EXEC dbo.sp_executesql @statement = N'
	                create trigger [dbo].[trEmpChanges__iptblEmployeeSuperFunds] on [dbo].[_iptblEmployeeSuperFunds] for insert, update, delete as
	                if exists 
	                (
		                select * 
		                from inserted i 
		                full outer join deleted d on d.idEmployeeSuperFund = i.idEmployeeSuperFund
		                where (isnull(i.iEmployeeID, d.iEmployeeID) in (select iEmployeeID from _iptblEmployeesChanged))
		                and (isnull(i.iFundID,0) <> isnull(d.iFundID,0) or
			                isnull(i.cMembershipNumber,'''') <> isnull(d.cMembershipNumber,'''') or
			                isnull(i.dDateJoined,0) <> isnull(d.dDateJoined,0))
	                )
	                begin
		                update _iptblEmployeesChanged 
			                set dDateChanged = getdate() 
		                where iEmployeeID in 
			                (select distinct case when i.iEmployeeID is null then d.iEmployeeID else i.iEmployeeID end
				                from inserted i 
				                full outer join deleted d on d.idEmployeeSuperFund = i.idEmployeeSuperFund
				                where (isnull(i.iFundID,0) <> isnull(d.iFundID,0) or
					                isnull(i.cMembershipNumber,'''') <> isnull(d.cMembershipNumber,'''') or
					                isnull(i.dDateJoined,0) <> isnull(d.dDateJoined,0)));
	                end							
	                if exists 
	                (
		                select *
		                from inserted i
		                full outer join deleted d on d.idEmployeeSuperFund = i.idEmployeeSuperFund
		                where (isnull(i.iEmployeeID,0) not in (select iEmployeeID from _iptblEmployeesChanged))
			                and (isnull(d.iEmployeeID,0) not in (select iEmployeeID from _iptblEmployeesChanged))
			                and (isnull(i.iFundID,0) <> isnull(d.iFundID,0) or
				                isnull(i.cMembershipNumber,'''') <> isnull(d.cMembershipNumber,'''') or
				                isnull(i.dDateJoined,0) <> isnull(d.dDateJoined,0))
	                )
	                begin
	                    insert into _iptblEmployeesChanged (iEmployeeID, dDateChanged) 
	                    select distinct case when i.iEmployeeID is null then d.iEmployeeID else i.iEmployeeID end, getdate()
	                        from inserted i
	                        full outer join deleted d on d.idEmployeeSuperFund = i.idEmployeeSuperFund
	                        where (isnull(i.iEmployeeID,0) not in (select iEmployeeID from _iptblEmployeesChanged))
	                        and (isnull(d.iEmployeeID,0) not in (select iEmployeeID from _iptblEmployeesChanged))
	                        and (isnull(i.iFundID,0) <> isnull(d.iFundID,0) or
			                    isnull(i.cMembershipNumber,'''') <> isnull(d.cMembershipNumber,'''') or
			                    isnull(i.dDateJoined,0) <> isnull(d.dDateJoined,0))
	                end
	                ' 
	                ALTER TABLE [dbo].[_iptblEmployeeSuperFunds] ENABLE TRIGGER [trEmpChanges__iptblEmployeeSuperFunds]                        

                IF NOT EXISTS (SELECT * FROM sys.triggers WHERE object_id = OBJECT_ID(N'[dbo].[trEmpChanges__iptblEmployeeLeave]'))                        
                EXEC dbo.sp_executesql @statement = N'
	                create trigger [dbo].[trEmpChanges__iptblEmployeeLeave] on [dbo].[_iptblEmployeeLeave] for insert, delete as
	                if exists
	                (
		                select iEmployeeID from inserted i where i.iEmployeeID in (select iEmployeeID from _iptblEmployeesChanged)
		                union
		                select iEmployeeID from deleted d where d.iEmployeeID  in (select iEmployeeID from _iptblEmployeesChanged)
	                )
	                begin
		                update _iptblEmployeesChanged set dDateChanged = getdate() 
		                where iEmployeeID in (select iEmployeeID from inserted union select iEmployeeID from deleted);
	                end

	                if exists
	                (
		                select iEmployeeID from inserted i where i.iEmployeeID not in (select iEmployeeID from _iptblEmployeesChanged)
		                union
		                select iEmployeeID from deleted d where d.iEmployeeID not in (select iEmployeeID from _iptblEmployeesChanged)
	                )
	                begin
		                insert into _iptblEmployeesChanged (iEmployeeID, dDateChanged) 
		                select i.iEmployeeID, getdate() from inserted i where i.iEmployeeID not in (select iEmployeeID from _iptblEmployeesChanged)
		                union
		                select d.iEmployeeID, getdate() from deleted d where d.iEmployeeID not in (select iEmployeeID from _iptblEmployeesChanged);
	                end
	                ' 
	                ALTER TABLE [dbo].[_iptblEmployeeLeave] ENABLE TRIGGER [trEmpChanges__iptblEmployeeLeave]                        

                IF NOT EXISTS (SELECT * FROM sys.triggers WHERE object_id = OBJECT_ID(N'[dbo].[trEmpChanges__iptblPayClasses]'))
                EXEC dbo.sp_executesql @statement = N'	                
                    create trigger [dbo].[trEmpChanges__iptblPayClasses] on [dbo].[_iptblPayClasses] for insert, update, delete as
                    set nocount on 
                    if exists
                    (
                        select iEmployeeID
                            from _iptblEmployeesChanged 
                            where iEmployeeID in (select idEmployee from _iptblEmployee where iPayClassID in (select idPayClass from inserted union select idPayClass from deleted))
                    )
                    begin
                        update _iptblEmployeesChanged 
                            set dDateChanged = getdate() 
                            where iEmployeeID in (select idEmployee from _iptblEmployee where iPayClassID in (select idPayClass from inserted union select idPayClass from deleted))
                    end 

                    if exists
                    (
                        select idEmployee
                            from _iptblEmployee E
                            where (E.idEmployee not in (select iEmployeeID from _iptblEmployeesChanged))
                            and (E.idEmployee in (select idEmployee from _iptblEmployee where iPayClassID in (select idPayClass from inserted union select idPayClass from deleted)))
                    )
                    begin
                        insert into _iptblEmployeesChanged (iEmployeeID, dDateChanged) 
                        select distinct idEmployee, getdate() 
                            from _iptblEmployee e
                            where (E.idEmployee not in (select iEmployeeID from _iptblEmployeesChanged))
                            and (E.idEmployee in (select idEmployee from _iptblEmployee where iPayClassID in (select idPayClass from inserted union select idPayClass from deleted)))
                    end
                    '  
	                ALTER TABLE [dbo].[_iptblPayClasses] ENABLE TRIGGER trEmpChanges__iptblPayClasses                        
                ";
            }
        }
        #endregion
        /// <summary>
        /// Cache fields for the twelve PayEvnt0004 properties below, one per resource. Each is
        /// written only by its own getter.
        /// </summary>
        private static string _pvAPIPayEvnt0004;
        private static string _pvAPIPayEvnt0004Emp;
        private static string _pvAPIPayEvnt0004EmpDeductionItem;
        private static string _pvAPIPayEvnt0004EmpRfb;
        private static string _pvAPIPayEvnt0004EmpSuperEntitlementYtd;
        private static string _pvAPIPayEvnt0004EmpIncomeStream;
        private static string _pvAPIPayEvnt0004EmpAllowanceItem;
        private static string _pvAPIPayEvnt0004EmpEtp;
        private static string _pvAPIPayEvnt0004EmpLumpSumPayment;
        private static string _pvAPIPayEvnt0004EmpPaidLeave;
        private static string _pvAPIPayEvnt0004EmpSalarySacrifice;
        private static string _pvAPIPayEvnt0004EmpByLocation;

        /// <summary>
        /// Caches pvAPIPayEvnt0004. It opens a group of twelve lazily loaded PayEvnt0004 properties
        /// that ends with PvAPIPayEvnt0004EmpByLocation.
        /// </summary>
        public static string PvAPIPayEvnt0004
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0004))
                {
                    _pvAPIPayEvnt0004 = Properties.Resources.pvAPIPayEvnt0004;
                }
                return _pvAPIPayEvnt0004;
            }
        }

        /// <summary>
        /// Caches pvAPIPayEvnt0004Emp. Reading it leaves the other PayEvnt0004 fields untouched.
        /// </summary>
        public static string PvAPIPayEvnt0004Emp
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0004Emp))
                {
                    _pvAPIPayEvnt0004Emp = Properties.Resources.pvAPIPayEvnt0004Emp;
                }
                return _pvAPIPayEvnt0004Emp;
            }
        }

        /// <summary>
        /// Caches pvAPIPayEvnt0004EmpDeductionItem. It is distinct from the PayEvnt0002 and
        /// PayEvnt0003 deduction item texts, each of which has its own field.
        /// </summary>
        public static string PvAPIPayEvnt0004EmpDeductionItem
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0004EmpDeductionItem))
                {
                    _pvAPIPayEvnt0004EmpDeductionItem = Properties.Resources.pvAPIPayEvnt0004EmpDeductionItem;
                }
                return _pvAPIPayEvnt0004EmpDeductionItem;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0004EmpRfb. The key is used exactly as spelled.
        /// </summary>
        public static string PvAPIPayEvnt0004EmpRfb
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0004EmpRfb))
                {
                    _pvAPIPayEvnt0004EmpRfb = Properties.Resources.pvAPIPayEvnt0004EmpRfb;
                }
                return _pvAPIPayEvnt0004EmpRfb;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0004EmpSuperEntitlementYtd on first access.
        /// </summary>
        public static string PvAPIPayEvnt0004EmpSuperEntitlementYtd
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0004EmpSuperEntitlementYtd))
                {
                    _pvAPIPayEvnt0004EmpSuperEntitlementYtd = Properties.Resources.pvAPIPayEvnt0004EmpSuperEntitlementYtd;
                }
                return _pvAPIPayEvnt0004EmpSuperEntitlementYtd;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0004EmpIncomeStream.
        /// </summary>
        public static string PvAPIPayEvnt0004EmpIncomeStream
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0004EmpIncomeStream))
                {
                    _pvAPIPayEvnt0004EmpIncomeStream = Properties.Resources.pvAPIPayEvnt0004EmpIncomeStream;
                }
                return _pvAPIPayEvnt0004EmpIncomeStream;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0004EmpAllowanceItem.
        /// </summary>
        public static string PvAPIPayEvnt0004EmpAllowanceItem
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0004EmpAllowanceItem))
                {
                    _pvAPIPayEvnt0004EmpAllowanceItem = Properties.Resources.pvAPIPayEvnt0004EmpAllowanceItem;
                }
                return _pvAPIPayEvnt0004EmpAllowanceItem;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0004EmpEtp.
        /// </summary>
        public static string PvAPIPayEvnt0004EmpEtp
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0004EmpEtp))
                {
                    _pvAPIPayEvnt0004EmpEtp = Properties.Resources.pvAPIPayEvnt0004EmpEtp;
                }
                return _pvAPIPayEvnt0004EmpEtp;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0004EmpLumpSumPayment.
        /// </summary>
        public static string PvAPIPayEvnt0004EmpLumpSumPayment
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0004EmpLumpSumPayment))
                {
                    _pvAPIPayEvnt0004EmpLumpSumPayment = Properties.Resources.pvAPIPayEvnt0004EmpLumpSumPayment;
                }
                return _pvAPIPayEvnt0004EmpLumpSumPayment;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0004EmpPaidLeave.
        /// </summary>
        public static string PvAPIPayEvnt0004EmpPaidLeave
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0004EmpPaidLeave))
                {
                    _pvAPIPayEvnt0004EmpPaidLeave = Properties.Resources.pvAPIPayEvnt0004EmpPaidLeave;
                }
                return _pvAPIPayEvnt0004EmpPaidLeave;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0004EmpSalarySacrifice.
        /// </summary>
        public static string PvAPIPayEvnt0004EmpSalarySacrifice
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0004EmpSalarySacrifice))
                {
                    _pvAPIPayEvnt0004EmpSalarySacrifice = Properties.Resources.pvAPIPayEvnt0004EmpSalarySacrifice;
                }
                return _pvAPIPayEvnt0004EmpSalarySacrifice;
            }
        }
        /// <summary>
        /// Caches pvAPIPayEvnt0004EmpByLocation, the last of the twelve PayEvnt0004 properties.
        /// </summary>
        public static string PvAPIPayEvnt0004EmpByLocation
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPIPayEvnt0004EmpByLocation))
                {
                    _pvAPIPayEvnt0004EmpByLocation = Properties.Resources.pvAPIPayEvnt0004EmpByLocation;
                }
                return _pvAPIPayEvnt0004EmpByLocation;
            }
        }

        /// <summary>
        /// From here to the end of the class, each backing field is again declared directly above
        /// the property that fills it.
        /// </summary>
        private static string _spAPIAddDedsView;
        /// <summary>
        /// Caches spAPIAddDedsView. It is a separate resource from pvAPIEmployeeAddDedView, with
        /// its own field.
        /// </summary>
        public static string SpAPIAddDedsView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIAddDedsView))
                {
                    _spAPIAddDedsView = Properties.Resources.spAPIAddDedsView;
                }
                return _spAPIAddDedsView;
            }
        }

        private static string _pvAPILeaveReasonsLiveExtended;
        /// <summary>
        /// Caches pvAPILeaveReasonsLiveExtended on first read.
        /// </summary>
        public static string PvAPILeaveReasonsLiveExtended
        {
            get
            {
                if (string.IsNullOrEmpty(_pvAPILeaveReasonsLiveExtended))
                {
                    _pvAPILeaveReasonsLiveExtended = Properties.Resources.pvAPILeaveReasonsLiveExtended;
                }
                return _pvAPILeaveReasonsLiveExtended;
            }
        }

        private static string _spAPIPayClassesView;
        /// <summary>
        /// Caches spAPIPayClassesView, loading it once and then returning the stored text.
        /// </summary>
        public static string SpAPIPayClassesView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIPayClassesView))
                {
                    _spAPIPayClassesView = Properties.Resources.spAPIPayClassesView;
                }
                return _spAPIPayClassesView;
            }
        }

        private static string _spAPISuperFundView;
        /// <summary>
        /// Caches spAPISuperFundView.
        /// </summary>
        public static string SpAPISuperFundView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPISuperFundView))
                {
                    _spAPISuperFundView = Properties.Resources.spAPISuperFundView;
                }
                return _spAPISuperFundView;
            }
        }

        private static string _spAPILeaveClassView;
        /// <summary>
        /// Caches spAPILeaveClassView. It is loaded independently of the count variant below.
        /// </summary>
        public static string SpAPILeaveClassView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPILeaveClassView))
                {
                    _spAPILeaveClassView = Properties.Resources.spAPILeaveClassView;
                }
                return _spAPILeaveClassView;
            }
        }

        private static string _spAPILeaveClassCountView;
        /// <summary>
        /// Caches spAPILeaveClassCountView in its own field.
        /// </summary>
        public static string SpAPILeaveClassCountView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPILeaveClassCountView))
                {
                    _spAPILeaveClassCountView = Properties.Resources.spAPILeaveClassCountView;
                }
                return _spAPILeaveClassCountView;
            }
        }

        private static string _spAPIAuditLogLastChangesView;
        /// <summary>
        /// Caches spAPIAuditLogLastChangesView, the last property in the class. It follows the same
        /// first-read load and empty-value reload rule as every other cached getter.
        /// </summary>
        public static string SpAPIAuditLogLastChangesView
        {
            get
            {
                if (string.IsNullOrEmpty(_spAPIAuditLogLastChangesView))
                {
                    _spAPIAuditLogLastChangesView = Properties.Resources.spAPIAuditLogLastChangesView;
                }
                return _spAPIAuditLogLastChangesView;
            }
        }
    }
}
