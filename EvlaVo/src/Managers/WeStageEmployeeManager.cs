/*
 * Takes employee change requests coming in through the API, checks them against existing and
 * already staged employees, and stores the accepted ones as staged rows that are committed in one
 * NHibernate transaction. ProcessWeChangeEmployee is the entry point: it clears the shared
 * session, opens a transaction, then runs the validation in ProcessWeStagedEmployee. That method
 * hands off to ChangedToStaged, which copies the request's fields onto a new staged entity and
 * fills its bank, allowance and super children through the three child mappers. Two read methods
 * page through or look up staged rows from the API source with raw SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaVo.Entities;
using EvlaVo.Utils;
using NHibernate;
using NHibernate.Type;
using WebApiViewModels;
using WebApiViewModels.FenteVikPayrollViewModels;
using WebApiViewModels.FenteVikViewModels;
using WebUtils.Utils;
using NHibernate.Linq;
using static WebApiViewModels.Utils.EmployeeEnums;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Every method works through the single session given to the constructor, so calls on one
    /// instance share its first-level cache and its current transaction.
    /// </summary>
    public class WeStageEmployeeManager
    {
        /// <summary>
        /// The caller supplies and owns this session; ProcessWeChangeEmployee clears it and starts
        /// transactions on it.
        /// </summary>
        private readonly ISession _session;
        public WeStageEmployeeManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Always returns a status object and never throws. Validation failures and exceptions come
        /// back as Rejected with an ErrorMessage, and a successful staging comes back as Staged. A
        /// row is written only when validation leaves ErrorMessage empty.
        /// </summary>
        public WeChangeEmployeeStatusUpdateView ProcessWeChangeEmployee(WeChangeEmployeeView weChangeEmpView)
        {
            WeChangeEmployeeStatusUpdateView weChangEmpStatus = new WeChangeEmployeeStatusUpdateView();
            // A request with no ChangeEmployeeId is reported back with id 0.
            weChangEmpStatus.ChangeEmployeeId = weChangeEmpView.ChangeEmployeeId ?? 0;
            weChangEmpStatus.ChangeStatus = weChangeEmpView.ChangeStatus;
            weChangEmpStatus.ChangeStatusDateTime = DateTime.UtcNow;
            // The status date is the date part of the UTC timestamp taken just above, so just
            // after midnight UTC it is already the next day.
            weChangEmpStatus.ChangeStatusDate =  weChangEmpStatus.ChangeStatusDateTime.GetValueOrDefault().Date;
            weChangEmpStatus.EmployeeNo = weChangeEmpView.EmployeeNo;

            // Clearing detaches whatever this session loaded earlier, so the duplicate checks
            // below query the database afresh. Unflushed changes from earlier work are dropped
            // rather than committed with this transaction.
            _session.Clear();
            var tx = _session.BeginTransaction();
            try
            {
                bool isCommit = false;
                // A fresh entity is filled in place by the processing methods. It is saved only if
                // it passes validation.
                WeStagedEmployee wsEmp = new WeStagedEmployee();                 
                if (!weChangeEmpView.ImmediateImmediately)
                {
                    // Staged employees.
                    ProcessWeStagedEmployee(_session, weChangeEmpView, wsEmp, weChangEmpStatus);
                    // Validation signals failure only through ErrorMessage, so an empty message is
                    // the condition for saving.
                    if (String.IsNullOrEmpty(weChangEmpStatus.ErrorMessage))
                    {
                        _session.Save(wsEmp);

                        // Replaces any ChangeStatus set during mapping with Staged, because only
                        // ErrorMessage decides the outcome here.
                        weChangEmpStatus.ChangeStatus = EChangeStatus.Staged.ToString();
                        isCommit = true;
                    }
                }
                else
                {
                    // Immediate process.
                    ProcessImmediateEmployee(_session, weChangeEmpView, wsEmp, weChangEmpStatus);
                    
                }

                // Only the staged path sets isCommit. Every other outcome, including a rejected
                // staged request, rolls back so nothing partial is kept.
                if (isCommit)
                {
                    if (tx.IsActive)
                    {
                        tx.Commit();
                    }
                }
                else
                {
                    if (tx.IsActive)
                    {
                        tx.Rollback();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown during lookups, mapping, Save or Commit ends up here. The
                // transaction is rolled back if still active, and the full exception text becomes
                // the error message.
                if (tx.IsActive)
                {
                    tx.Rollback();
                }
                weChangEmpStatus.ChangeStatus = EChangeStatus.Rejected.ToString();
                weChangEmpStatus.ErrorMessage = ex.ToString();
            }
            //truncate error message to 500 char max
            if (!String.IsNullOrEmpty(weChangEmpStatus.ErrorMessage))
            {
                // Limits the message to 500 characters. A long stack trace from the catch block is
                // cut to its first 500 characters.
                if (weChangEmpStatus.ErrorMessage.Length > 500)
                    weChangEmpStatus.ErrorMessage = weChangEmpStatus.ErrorMessage.Substring(0, 500);
            }

            return weChangEmpStatus;
        }

        /// <summary>
        /// Pages over staged rows whose SourceID is the API source. The total count comes from a
        /// separate WeHelper query, so it is not read in the same statement as the page.
        /// </summary>
        public PagedObject<WeEmployeeView> GetStagedEmployee(int page = 1, int pageSize = 10)
        {
            var recordTotalCount = WeHelper.GetTotalRecStagedEmployee(_session);
            // RowNum numbers each API row by counting the API rows with Id less than or equal to
            // its own, giving 1, 2, 3 in Id order. For page 2 and pageSize 10 the filter keeps
            // RowNum greater than 10 and up to 20, so rows 11 to 20.
            var strQuery = @"SELECT * FROM ( SELECT (SELECT COUNT(*) FROM StagedEmployee WHERE SE.Id>=Id AND SourceID = " + ((int)EWeSourceID.Api).ToString() + @") AS RowNum, SE.* FROM StagedEmployee AS SE WHERE SE.SourceID = " + ((int)EWeSourceID.Api).ToString() + @" ORDER BY SE.Id) AS SEView"
               + " WHERE (SEView.RowNum  > CINT((:pPage-1)*:pPageSize) AND SEView.RowNum <= CINT(:pPage*:pPageSize))";
            // Raw SQL rows are mapped straight onto the WeEmployeeView entity through AddEntity.
            var result = _session.CreateSQLQuery(strQuery)
                .AddEntity(typeof(WeEmployeeView))
                .SetParameter("pPage", page)
                .SetParameter("pPageSize", pageSize)
                .List<WeEmployeeView>()
                .ToList();

            return PagedListMapper.NHibernateListToPagedObject(result, page, pageSize, recordTotalCount);
        }

        /// <summary>
        /// Returns the first API-sourced staged row with this change id, or null when there is
        /// none.
        /// </summary>
        public WeEmployeeView GetStagedEmployeeByChangeEmployeeId(int ApiChangeEmployeeId)
        {
            var strQuery = " SELECT *" 
                + " FROM StagedEmployee WHERE ApiChangeEmployeeId=:pApiChangeEmployeeId " 
                + " AND SourceID = " + ((int)EWeSourceID.Api).ToString();
            return _session.CreateSQLQuery(strQuery)
                .AddEntity(typeof(WeEmployeeView))
                .SetParameter("pApiChangeEmployeeId", ApiChangeEmployeeId)
                .List<WeEmployeeView>()
                .FirstOrDefault();
        }

        /// <summary>
        /// Runs the duplicate checks in order and returns at the first failure, setting
        /// ErrorMessage and Rejected. Only when every check passes does it map the request onto
        /// stagedEmp through ChangedToStaged.
        /// </summary>
        public void ProcessWeStagedEmployee(ISession session, WeChangeEmployeeView changeEmp
            , WeStagedEmployee stagedEmp, WeChangeEmployeeStatusUpdateView statusUpdate)
        {
            // Only requests of type New are checked against existing employee numbers.
            if (changeEmp.ChangeType == EChangeType.New.ToString())
            {
                // The query returns one row per matching employee, so any returned row means the
                // EmployeeNo is already taken.
                string strQuery = @"SELECT 1 AS Cnt FROM Employee WHERE EmployeeNo = :pEmployeeNo";
                var empCnt = session.CreateSQLQuery(strQuery)
                    .AddScalar("Cnt", NHibernateUtil.Int32)
                    .SetParameter("pEmployeeNo", changeEmp.EmployeeNo)
                    .List();
                // employee number exist in Employee
                if (empCnt.Count > 0)
                {
                    statusUpdate.ErrorMessage = "Employee already exists in Employee Table";
                    statusUpdate.ChangeStatus = EChangeStatus.Rejected.ToString();
                    return;
                }
                else
                {
                    // employee number already exist in staged employee
                    if (session.Query<WeStagedEmployee>().Where(se => se.EmployeeNo == changeEmp.EmployeeNo
                    && se.APIRejectedTimeStamp == null && se.APIImplementedTimeStamp == null && se.SourceID == (int)EWeSourceID.Api).ToList().Any())
                    {
                        statusUpdate.ErrorMessage = "Employee already exists in Staged Table";
                        statusUpdate.ChangeStatus = EChangeStatus.Rejected.ToString();
                        return;
                    }
                }
            }

            // The check below runs for every change type. It uses the instance session, which is
            // the same object as the session parameter when called from ProcessWeChangeEmployee.
            WeStagedEmployee stageEmployee = null;

            // Below code handle existing id stage and api id in approval stage
            var byChangeEmployeeIdStageResult = _session.Query<WeStagedEmployee>().Where(se => se.APIChangeEmployeeId == changeEmp.ChangeEmployeeId && se.SourceID == (int)EWeSourceID.Api).ToList();
            // Any earlier API staged row with this ChangeEmployeeId rejects the request, whatever
            // its timestamps say. Both branches below reject, and they differ only in the message.
            if (byChangeEmployeeIdStageResult.Any())
            {
                stageEmployee = byChangeEmployeeIdStageResult.FirstOrDefault();
            }
            if (stageEmployee != null)
            {
                // Reports the stored EmployeeNo when it differs, so the sender can see which
                // employee already owns this change id.
                if (stageEmployee.EmployeeNo != changeEmp.EmployeeNo)
                {
                    statusUpdate.ErrorMessage = string.Format("ChangeEmployeeId {0} already exists and has a different EmployeeNo ({1})",
                        stageEmployee.APIChangeEmployeeId, stageEmployee.EmployeeNo);
                    statusUpdate.ChangeStatus = EChangeStatus.Rejected.ToString();
                    return;
                }
                else
                {
                    statusUpdate.ErrorMessage = string.Format("ChangeEmployeeId {0} already exists and cannot be submitted again",
                        changeEmp.ChangeEmployeeId);
                    statusUpdate.ChangeStatus = EChangeStatus.Rejected.ToString();
                    return;
                }
            }
            // The TimeCardNo check applies only to New requests and searches all staged rows,
            // without filtering on SourceID or status.
            if (changeEmp.TimeCardNo != null)
            {
                if (changeEmp.ChangeType == EChangeType.New.ToString())
                {
                    if (session.Query<WeStagedEmployee>().Where(se=>se.TimeCardNo == changeEmp.TimeCardNo).ToList().Any())
                    {
                        statusUpdate.ErrorMessage = string.Format("TimeCardNo {0} already exists and cannot be duplicated again",
                            changeEmp.TimeCardNo);
                        statusUpdate.ChangeStatus = EChangeStatus.Rejected.ToString();
                        return;
                    }
                }
            }

            ChangedToStaged(changeEmp, stagedEmp, statusUpdate);
        }

        public void ProcessImmediateEmployee(ISession session, WeChangeEmployeeView changeEmp
            , WeStagedEmployee stagedEmp, WeChangeEmployeeStatusUpdateView statusUpdate)
        {
        }

        /// <summary>
        /// Copies only the fields that are non-null on the request, so a null means "leave
        /// unchanged" on the target. Nullable booleans are stored as 0 or 1 integers. Lookup codes
        /// are turned into ids through WeHelper, and each child list adds new staged children.
        /// </summary>
        public void ChangedToStaged(WeChangeEmployeeView changedEmp, WeStagedEmployee stagedEmp, WeChangeEmployeeStatusUpdateView status)
        {
            // The change id is copied only when present; the cast through int stores it as a long.
            if(changedEmp.ChangeEmployeeId!=null)
            stagedEmp.APIChangeEmployeeId = changedEmp.ChangeEmployeeId==null?(long?)null:(long)(int)changedEmp.ChangeEmployeeId;

             if (changedEmp.EmployeeNo!=null)
                stagedEmp.EmployeeNo = changedEmp.EmployeeNo;
                
            if (changedEmp.LastName != null)
                stagedEmp.LastName = changedEmp.LastName;
            if (changedEmp.FirstName != null)
                stagedEmp.FirstName = changedEmp.FirstName;
            if (changedEmp.SecondName != null)
                stagedEmp.SecondName = changedEmp.SecondName;
            if (changedEmp.Title != null)
                stagedEmp.Title = changedEmp.Title;
            if (changedEmp.JobTitle != null)
                stagedEmp.JobTitle = changedEmp.JobTitle;

            if (changedEmp.HomeAddress != null)
                stagedEmp.HomeAddress = changedEmp.HomeAddress;
            if (changedEmp.HomeCity != null)
                stagedEmp.HomeCity = changedEmp.HomeCity;
            if (changedEmp.HomeState != null)
                stagedEmp.HomeState = changedEmp.HomeState;
            if (changedEmp.HomePostcode != null)
                stagedEmp.HomePostcode = changedEmp.HomePostcode;
            if (changedEmp.HomeCountry != null)
                stagedEmp.HomeCountry = changedEmp.HomeCountry;

            if (changedEmp.PostalAddress != null)
                stagedEmp.PostalAddress = changedEmp.PostalAddress;
            if (changedEmp.PostalCity != null)
                stagedEmp.PostalCity = changedEmp.PostalCity;
            if (changedEmp.PostalState != null)
                stagedEmp.PostalState = changedEmp.PostalState;
            if (changedEmp.PostalPostcode != null)
                stagedEmp.PostalPostcode = changedEmp.PostalPostcode;
            if (changedEmp.PostalCountry != null)
                stagedEmp.PostalCountry = changedEmp.PostalCountry;
            if (changedEmp.Birthday != null)
                stagedEmp.Birthday = changedEmp.Birthday;
            if (changedEmp.EmploymentDate != null)
                stagedEmp.EmploymentDate = changedEmp.EmploymentDate;
            if (changedEmp.AwardDate != null)
                stagedEmp.AwardDate = changedEmp.AwardDate;

            if (changedEmp.TerminateDate != null)
                stagedEmp.TerminateDate = changedEmp.TerminateDate;
            if (changedEmp.TerminateReason != null)
                stagedEmp.TerminateReason = changedEmp.TerminateReason;
            if (changedEmp.AwardKey != null)
                stagedEmp.AwardKey = changedEmp.AwardKey;
            // For example, Salaried false is stored as 0 and true as 1. The other yes or no fields
            // below follow the same rule.
            if (changedEmp.Salaried != null)
                stagedEmp.Salaried = (changedEmp.Salaried.Value == false ? 0 : 1);
            if (changedEmp.TaxKey != null)
                stagedEmp.TaxKey = changedEmp.TaxKey;
            if (changedEmp.SecondaryTaxKey != null)
                stagedEmp.SecondaryTaxKey = changedEmp.SecondaryTaxKey;
            if (changedEmp.TertiaryTaxKey != null)
                stagedEmp.TertiaryTaxKey = changedEmp.TertiaryTaxKey;
            if (changedEmp.ForthTaxKey != null)
                stagedEmp.ForthTaxKey = changedEmp.ForthTaxKey;
            if (changedEmp.FifthTaxKey != null)
                stagedEmp.FifthTaxKey = changedEmp.FifthTaxKey;
            if (changedEmp.TaxAdjustment != null)
                stagedEmp.TaxAdjustment = changedEmp.TaxAdjustment;
            if (changedEmp.TaxFileNo != null)
                stagedEmp.TaxFileNo = changedEmp.TaxFileNo;
            if (changedEmp.CanProvideTFNToSuperFund != null)
                stagedEmp.CanProvideTFNToSuperFund = (changedEmp.CanProvideTFNToSuperFund == false ? 0 : 1);
            if (changedEmp.NonAustralianResident != null)
                stagedEmp.NonAustralianResident = (changedEmp.NonAustralianResident == false ? 0 : 1);
            if (changedEmp.TimeCardNo != null)
                stagedEmp.TimeCardNo = changedEmp.TimeCardNo;
            if (changedEmp.GLCode != null)
                stagedEmp.GLCode = changedEmp.GLCode;
            if (changedEmp.SecurityPassNo != null)
                stagedEmp.SecurityPassNo = changedEmp.SecurityPassNo;

            if (changedEmp.UserPassword != null)
                stagedEmp.UserPassword = changedEmp.UserPassword;
            if (changedEmp.Photo != null)
                stagedEmp.Photo = changedEmp.Photo;
            if (changedEmp.Notes != null)
                stagedEmp.Notes = changedEmp.Notes;

            // Turns decimal hours into a time of day, for example 7.5 becomes "7:30".
            // DateTime.Parse then gives today's date at 07:30, so only the time part carries the
            // value.
            if (changedEmp.NormalDayHours != null)
                stagedEmp.NormalDayHours = DateTime.Parse( Math.Floor(Convert.ToDouble(changedEmp.NormalDayHours)) + ":" + Math.Round((Convert.ToDouble(changedEmp.NormalDayHours) - Math.Floor(Convert.ToDouble(changedEmp.NormalDayHours))) * 60));
            if (changedEmp.NormalDayHoursUseAward != null)
                stagedEmp.NormalDayHoursUseAward = (changedEmp.NormalDayHoursUseAward == false ? 0 : 1);
            // Stored as a fraction of a day, for example 12 hours becomes 0.5 and 36 hours becomes
            // 1.5.
            if (changedEmp.StandardPayHours != null)
                stagedEmp.StandardPayHours = (double)(changedEmp.StandardPayHours / 24);

            if (changedEmp.IsStandardPays != null)
                stagedEmp.IsStandardPays = (changedEmp.IsStandardPays == false ? 0 : 1);

            if (changedEmp.DefaultEmail != null)
                stagedEmp.DefaultEmail = changedEmp.DefaultEmail;
            if (changedEmp.DefaultEmailUsedForPayslips != null)
                stagedEmp.DefaultEmailUsedForPayslips = (changedEmp.DefaultEmailUsedForPayslips == false ? 0 : 1);

            if (changedEmp.Telephone1 != null)
                stagedEmp.Telephone1 = changedEmp.Telephone1;
            if (changedEmp.Telephone1Description != null)
                stagedEmp.Telephone1Description = changedEmp.Telephone1Description;

            if (changedEmp.Telephone2 != null)
                stagedEmp.Telephone2 = changedEmp.Telephone2;
            if (changedEmp.Telephone2Description != null)
                stagedEmp.Telephone2Description = changedEmp.Telephone2Description;

            if (changedEmp.DefaultPayRateKey != null)
                stagedEmp.DefaultPayRateKey = changedEmp.DefaultPayRateKey;

            // These lines reset the outcome markers, so the row reads as pending. The pickup time
            // uses local time, unlike the UTC time on the status.
            stagedEmp.APIRejectedTimeStamp = null;
            stagedEmp.APIRejectedReasonMessage = null;
            stagedEmp.APIImplementedTimeStamp = null;
            stagedEmp.APIPickedUpTimestamp = DateTime.Now;

            if (changedEmp.ChangeType != null)
                stagedEmp.APIChangeType = changedEmp.ChangeType;
            
            // The type is checked after the copy, so it tests the value now on the entity.
            // Anything other than New, Terminate or Update adds an error and marks the status
            // Rejected.
            if (
                (stagedEmp.APIChangeType != EChangeType.New.ToString())
                && (stagedEmp.APIChangeType != EChangeType.Terminate.ToString())
                && (stagedEmp.APIChangeType != EChangeType.Update.ToString()))
            {
                // The caller's save decision at ErrorMessage does not read ChangeStatus, and it
                // sets ChangeStatus to Staged when ErrorMessage is empty.
                status.AddError(string.Format("APIChangeType {0}  is invalid", changedEmp.ChangeType));
                status.ChangeStatus = EChangeStatus.Rejected.ToString();
            }

            // Location, pay period and department arrive as codes and are stored as the ids
            // WeHelper resolves for them in the current session.
            if (changedEmp.Location != null)
                stagedEmp.LocationId = WeHelper.GetLocationIdByCode(_session, changedEmp.Location);
            if (changedEmp.PayPeriod != null)
                stagedEmp.PayPeriodId = WeHelper.GetPayPeriodIdByCode(_session, changedEmp.PayPeriod);
            if (changedEmp.DefaultDepartment != null)
                stagedEmp.DefaultDepartmentId = WeHelper.GetDepartmentIdByCode(_session, changedEmp.DefaultDepartment);

            // Empty strings are skipped here as well as nulls. Gender and marital status go
            // through ToValbedor with their enum types.
            if (!string.IsNullOrEmpty(changedEmp.Gender))
                stagedEmp.Gender = ToValbedor<EWeGender>(changedEmp.Gender);
            if (!string.IsNullOrEmpty(changedEmp.MaritalStatus))
                stagedEmp.MaritalStatus = ToValbedor<EWeMaritalStatus>(changedEmp.MaritalStatus);
            // The value from EWeEmploymentCategoryId is converted to a 64-bit integer for storage.
            if (!string.IsNullOrEmpty(changedEmp.EmploymentCategory))
                stagedEmp.EmploymentCategory = Convert.ToInt64(EWeEmploymentCategoryId(changedEmp.EmploymentCategory));
            
            // Each child list is walked without a null check; a null list throws, and the catch in
            // ProcessWeChangeEmployee turns that into a Rejected status. Each entry becomes a new
            // staged child attached through the parent's Add method.
            foreach (var bank in changedEmp.WeChangeEmployeeBankView)
            {
                WeStagedEmployeeBank stagedBank = new WeStagedEmployeeBank();
                ChangedToStagedBank(bank, stagedBank, status);
                stagedEmp.AddToBanks(stagedBank);
            }

            foreach (var allow in changedEmp.WeChangeEmployeeAllowanceView)
            {
                WeStagedEmployeeAllowance stagedAllow = new WeStagedEmployeeAllowance();
                ChangeToStagedAllowance(allow, stagedAllow, status);
                stagedEmp.AddToAllowances(stagedAllow);
            }

            foreach (var super in changedEmp.WeChangeEmployeeSuperView)
            {
                WeStagedEmployeeSuper stagedSuper = new WeStagedEmployeeSuper();
                ChangeToStagedSuper(super, stagedSuper, status);
                stagedEmp.AddToSupers(stagedSuper);
            }


        }

        /// <summary>
        /// Maps one bank entry field by field, skipping nulls. The status parameter is passed in
        /// but not written here.
        /// </summary>
        public void ChangedToStagedBank(WeChangeEmployeeBankView changedBank, WeStagedEmployeeBank stagedBank, WeChangeEmployeeStatusUpdateView status)
        {
            if (changedBank.ChangeType != null)
                stagedBank.APIChangeType = changedBank.ChangeType;
            if (changedBank.AccountName != null)
                stagedBank.AccountName = changedBank.AccountName;
            if (changedBank.AccountNo != null)
                stagedBank.AccountNo = changedBank.AccountNo;
            if (changedBank.AccountSuffix != null)
                stagedBank.AccountSuffix = changedBank.AccountSuffix;
            if (changedBank.Amount.HasValue)
                stagedBank.Amount = changedBank.Amount;
            if (changedBank.BSB != null)
                stagedBank.BSB = changedBank.BSB;

            // Stores both the id resolved from the bank code and the code itself.
            if (changedBank.Bank != null)
            {
                stagedBank.BankId = WeHelper.GetBankIdByCode(_session, changedBank.Bank);
                stagedBank.Bank = changedBank.Bank;
            }
            // Default is unwrapped to a plain bool only when a value was sent.
            if (changedBank.Default != null)
                stagedBank.Default = (bool)changedBank.Default;
            if (changedBank.Sequence != null)
                stagedBank.Sequence = changedBank.Sequence;
            // The pay method text is turned into a stored value by EWePayMethodId.
            if (changedBank.PayMethod != null)
                stagedBank.PayMethod = EWePayMethodId(changedBank.PayMethod);
        }

        /// <summary>
        /// Maps one allowance entry, skipping null fields. Active and PayAlways go through their
        /// conversion methods, and OverrideDefault becomes 0 or 1.
        /// </summary>
        public void ChangeToStagedAllowance(WeChangeEmployeeAllowanceView changedAllow, WeStagedEmployeeAllowance stagedAllow, WeChangeEmployeeStatusUpdateView status)
        {
            if (changedAllow.ChangeType != null)
                stagedAllow.APIChangeType = changedAllow.ChangeType;
            if (changedAllow.AllowanceKey != null)
                stagedAllow.AllowanceKey = changedAllow.AllowanceKey;
            if (changedAllow.Active != null)
                stagedAllow.Active = EWeBankActive(changedAllow.Active);
            if (changedAllow.PayAlways != null)
                stagedAllow.PayAlways = EWeallowancePayAlwasy(changedAllow.PayAlways);
            if (changedAllow.Amount != null)
                stagedAllow.Amount = changedAllow.Amount;
            if (changedAllow.OverrideDefault != null)
                stagedAllow.OverrideDefault = (changedAllow.OverrideDefault == false ? 0 : 1);

        }

        /// <summary>
        /// Maps one superannuation entry, skipping null fields, and resolves the fund code to
        /// SuperFundId through WeHelper.
        /// </summary>
        public void ChangeToStagedSuper(WeChangeEmployeeSuperView changedSuper, WeStagedEmployeeSuper stagedSuper, WeChangeEmployeeStatusUpdateView status)
        {

            if (changedSuper.ChangeType != null)
                stagedSuper.APIChangeType = changedSuper.ChangeType;
            if (changedSuper.ContributionType != null)
                stagedSuper.ContributionType = (int)Enum.Parse(typeof(EWeContributionType), changedSuper.ContributionType);
            if (changedSuper.ContributionTypeAdditional != null)
                stagedSuper.ContributionTypeAdditional = changedSuper.ContributionTypeAdditional;
            if (changedSuper.MembershipNo != null)
                stagedSuper.MembershipNo = changedSuper.MembershipNo;

            if (changedSuper.SuperFund != null)
                stagedSuper.SuperFundId = WeHelper.GetSuperFundIdByCode(_session, changedSuper.SuperFund);
            if (changedSuper.Contribution != null)
                stagedSuper.Contribution = changedSuper.Contribution;
            if (changedSuper.IncludeAsRESC != null)
                stagedSuper.IncludeAsRESC = changedSuper.IncludeAsRESC;
            if (changedSuper.PercentFlag != null)
                stagedSuper.PercentFlag = changedSuper.PercentFlag;
            if (changedSuper.JoinDate != null)
                stagedSuper.JoinDate = changedSuper.JoinDate;
        }
    }
}
