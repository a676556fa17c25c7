/*
 * Stages one incoming employee change as a single row of personal, address, employment, tax,
 * payroll and contact fields. It also holds child lists of bank accounts, allowances and super
 * funds. The constructor starts each list empty, and each AddTo method links a child back to this
 * parent and copies the parent's APIChangeEmployeeId onto it. WeStatusUpdateManager reads these
 * rows by APIChangedByWE and SourceID and reports their status from the implemented and rejected
 * timestamps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WebApiViewModels.Utils;

namespace EvlaVo.Entities
{
    public class WeStagedEmployee
    {
        /// <summary>
        /// New rows default to the Valbedor source, which is the filter both manager queries rely
        /// on.
        /// </summary>
        public virtual Nullable<int> SourceID { get; set; } = (int)EConnectSource.Valbedor;
        
        public virtual long Id { get; set; }
        public virtual Nullable<long> APIChangeEmployeeId { get; set; }
        public virtual string APIChangeType { get; set; }
        /// <summary>
        /// Rows with true are the ones GetChangeEmpStatusList returns. ResetChangedByValbedorFlag
        /// sets it to false so the row drops out of later lists.
        /// </summary>
        public virtual Nullable<bool> APIChangedByWE { get; set; }
        public virtual Nullable<DateTime> APIRejectedTimeStamp { get; set; }
        public virtual Nullable<DateTime> APIImplementedTimeStamp { get; set; }
        public virtual Nullable<DateTime> APIPickedUpTimestamp { get; set; }
        public virtual string APIRejectedReasonMessage { get; set; }
        public virtual string EmployeeNo { get; set; }
        public virtual string LastName { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string SecondName { get; set; }
        public virtual string Title { get; set; }
        public virtual string JobTitle { get; set; }
        public virtual string HomeAddress { get; set; }
        public virtual string HomeCity { get; set; }
        public virtual string HomeState { get; set; }
        public virtual string HomePostcode { get; set; }
        public virtual string HomeCountry { get; set; }
        public virtual string PostalAddress { get; set; }
        public virtual string PostalCity { get; set; }
        public virtual string PostalState { get; set; }
        public virtual string PostalPostcode { get; set; }
        public virtual string PostalCountry { get; set; }
        public virtual DateTime? Birthday { get; set; }
        public virtual string Gender { get; set; }
        public virtual string MaritalStatus { get; set; }
        public virtual long? LocationId { get; set; }
        public virtual long? PayPeriodId { get; set; }
        public virtual long? EmploymentCategory { get; set; }
        public virtual DateTime? EmploymentDate { get; set; }
        public virtual DateTime? AwardDate { get; set; }
        public virtual DateTime? TerminateDate { get; set; }
        public virtual string TerminateReason { get; set; }
        public virtual string AwardKey { get; set; }
        public virtual int? Salaried { get; set; }
        public virtual string TaxKey { get; set; }
        public virtual string SecondaryTaxKey { get; set; }
        public virtual string TertiaryTaxKey { get; set; }
        public virtual string ForthTaxKey { get; set; }
        public virtual string FifthTaxKey { get; set; }
        public virtual Nullable<double> TaxAdjustment { get; set; }
        public virtual string TaxFileNo { get; set; }
        public virtual int? CanProvideTFNToSuperFund { get; set; }
        public virtual int? NonAustralianResident { get; set; }
        public virtual string TimeCardNo { get; set; }
        public virtual string GLCode { get; set; }
        public virtual string SecurityPassNo { get; set; }
        public virtual string UserPassword { get; set; }
        public virtual byte[] Photo { get; set; }
        public virtual string Notes { get; set; }
        public virtual DateTime? NormalDayHours { get; set; }
        public virtual Nullable<int> NormalDayHoursUseAward { get; set; }
        public virtual Nullable<double> StandardPayHours { get; set; }
        public virtual Nullable<int> IsStandardPays { get; set; }
        public virtual string DefaultEmail { get; set; }
        public virtual Nullable<int> DefaultEmailUsedForPayslips { get; set; }
        public virtual string Telephone1 { get; set; }
        public virtual string Telephone1Description { get; set; }
        public virtual string Telephone2 { get; set; }
        public virtual string Telephone2Description { get; set; }
        public virtual string DefaultPayRateKey { get; set; }
        public virtual Nullable<long> DefaultDepartmentId { get; set; }

        public virtual IList<WeStagedEmployeeBank> StagedEmpBank { get; set; }
       
        public virtual IList<WeStagedEmployeeAllowance> StagedEmpGpCertAllow { get; set; }
      
        public virtual IList<WeStagedEmployeeSuper> StagedEmpSuper { get; set; }
       

        /// <summary>
        /// Starts the three child lists empty so the AddTo methods can append without a null check.
        /// </summary>
        public WeStagedEmployee()
        {
            StagedEmpBank = new List<WeStagedEmployeeBank>();
            StagedEmpGpCertAllow = new List<WeStagedEmployeeAllowance>();
            StagedEmpSuper = new List<WeStagedEmployeeSuper>();
        }

        /// <summary>
        /// The change id is copied at call time, so it must be set on the parent before children
        /// are added. A child added while the parent's id is null keeps null even after the
        /// parent's id is assigned.
        /// </summary>
        public virtual void AddToBanks(WeStagedEmployeeBank add)
        {
            add.StagedEmployee = this;
            add.APIChangeEmployeeId = APIChangeEmployeeId;
            StagedEmpBank.Add(add);
        }

        /// <summary>
        /// Same linking as AddToBanks; allowances go into the StagedEmpGpCertAllow list.
        /// </summary>
        public virtual void AddToAllowances(WeStagedEmployeeAllowance add)
        {
            add.StagedEmployee = this;
            add.APIChangeEmployeeId = APIChangeEmployeeId;
            StagedEmpGpCertAllow.Add(add);
        }

        /// <summary>
        /// Same linking as AddToBanks, for the StagedEmpSuper list.
        /// </summary>
        public virtual void AddToSupers(WeStagedEmployeeSuper add)
        {
            add.StagedEmployee = this;
            add.APIChangeEmployeeId = APIChangeEmployeeId;
            StagedEmpSuper.Add(add);
        }
    }
}
