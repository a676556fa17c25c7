/*
 * Converts employee records between the WE payroll views and the Galnomex/MCS views. The forward
 * path, MapWeEmployeeToEmployeeView, builds one EmployeeView per WE employee. Each view has a
 * single detail row and lists of banks, allowances, supers, leaves and emails, and each child row
 * goes to a MapWe... helper that reports failure through an McsSaExitCode out value. The reverse
 * path, MapChangeEmpViewToWeChangeEmpView, turns change records into WE change views through three
 * MapWeChangeEmp... helpers that report failure as an exception message in a string out value.
 * Neither path rethrows, and a failure of a whole list comes back as a null list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaVo;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;
using WebApiViewModels.FenteVikPayrollViewModels;
using WebApiViewModels.FenteVikViewModels;

namespace EllaLor.Util
{
    /// <summary>
    /// Static mapper between the WE payroll views and the Galnomex/MCS views, in both directions.
    /// Failures are reported through exit codes or error messages and are never rethrown.
    /// </summary>
    public static class WeDataMapper
    {
        /// <summary>
        /// Map WE Employee details get from fentevik into Galnomex Employee View
        /// </summary>
        public static List<EmployeeView> MapWeEmployeeToEmployeeView(this List<WeEmployeeDetailView> weEmpList, out McsSaExitCode mcsExitCodes)
        {
            // Starts as OK and is overwritten only when a child helper reports a non-OK code, so
            // once a child fails the value stays non-OK for the rest of the run.
            mcsExitCodes = McsSaExitCode.OK;
            var empViewList = new List<EmployeeView>();

            // Any exception inside this block drops the whole result, for example a null child
            // list on an employee or an exception from the gender lookup. The catch replaces the
            // list with null and leaves mcsExitCodes as it was, so callers must check for null as
            // well as the code.
            try
            {
                // Each WE employee yields exactly one EmployeeView, added in input order.
                foreach (var weEmp in weEmpList)
                {
                    // Dates equal to DateTime.MinValue are treated like missing ones, so a
                    // Birthday of DateTime.MinValue gives a null DateOfBirth. EmailUsedForPayslips
                    // is true only when both addresses are present and equal ignoring case: a null
                    // DefaultEmail makes ?? give false, and a null payslip address makes
                    // Equals(null) give false. Gender is stored as the ToString of the value
                    // returned by the EWeGender description lookup.
                    var empView = new EmployeeView
                    {
                        EmpCode = weEmp.EmployeeNo,
                        idEmployee = (int)weEmp.Id,
                        FirstName = weEmp.FirstName,
                        Surname = weEmp.LastName,
                        Title = weEmp.Title,
                        MiddleName = weEmp.SecondName,
                        PreferredName = weEmp.KnownAs,
                        JobClassification = weEmp.JobTitle,
                        Street = weEmp.HomeAddress,
                        SuburbCity = weEmp.HomeCity,
                        State = weEmp.HomeState,
                        Postcode = weEmp.HomePostcode,
                        Country = weEmp.HomeCountry,
                        PostalStreet = weEmp.PostalAddress,
                        PostalSuburbCity = weEmp.PostalCity,
                        PostalState = weEmp.PostalState,
                        PostalPostcode = weEmp.PostalPostcode,
                        PostalCountry = weEmp.PostalCountry,
                        DateOfBirth = weEmp.Birthday != null && weEmp.Birthday > DateTime.MinValue ? weEmp.Birthday : null,
                        Gender = Utils.GetValueFromDescription<EmployeeEnums.EWeGender>(weEmp.Gender).ToString(),
                        MaritalStatus = weEmp.MaritalStatus,
                        Location = weEmp.Location,
                        PayFrequency = weEmp.PayPeriod,
                        HiredDate = weEmp.EmploymentDate != null && weEmp.EmploymentDate > DateTime.MinValue ? weEmp.EmploymentDate : null,
                        DefaultEmail = weEmp.DefaultEmail,
                        EmailUsedForPayslips = (weEmp.DefaultEmail?.ToLower().Equals(weEmp.DefaultEmailUsedForPayslips?.ToLower()) ?? false) ? true : false,
                        Telephone1 = weEmp.Telephone1,
                        Telephone2 = weEmp.Telephone2
                    };

                    // The detail list always holds exactly one row, built from the same WE record
                    // as the parent view.
                    empView.EmployeeDetail = new List<EmployeeDetailView>();
                    // TFNForSuper copies the tax file number only when CanProvideTFNToSuperFund is
                    // exactly true, and false or null gives an empty string. IsAustralianResident
                    // inverts NonAustralianResident, so true becomes false and null stays null.
                    // IsWorkingHolidayMaker is true only for a FlatRateThreshold above zero, so a
                    // threshold of 0 gives false.
                    var empDetails = new EmployeeDetailView
                    {
                        EmpCode = weEmp.EmployeeNo,
                        Surname = weEmp.LastName,
                        FirstName = weEmp.FirstName,
                        MiddleName = weEmp.SecondName,
                        PreferredName = weEmp.KnownAs,
                        DefaultEmail = weEmp.DefaultEmail,
                        EmailUsedForPayslips = (weEmp.DefaultEmail?.ToLower().Equals(weEmp.DefaultEmailUsedForPayslips?.ToLower()) ?? false) ? true : false,
                        PayClass = weEmp.DefaultPayRateKey,
                        EmploymentType = weEmp.EmploymentCategory,
                        TerminationDate = weEmp.TerminateDate != null && weEmp.TerminateDate > DateTime.MinValue ? weEmp.TerminateDate : null,
                        TerminationReason = weEmp.TerminateReason,
                        TaxScaleCode = weEmp.TaxKey,
                        TFN = weEmp.TaxFileNo,
                        TFNForSuper = weEmp.CanProvideTFNToSuperFund == true ? weEmp.TaxFileNo : string.Empty,
                        IsAustralianResident = weEmp.NonAustralianResident != null ? !weEmp.NonAustralianResident : (bool?)null,
                        TfnTaxFree = weEmp.IncludesTaxFreeThreshold,
                        HECS = weEmp.IncludesHELPDebt,
                        SFSS = weEmp.IncludesSFSSDebt,
                        FamilyTaxBenefit = weEmp.ClaimsFamilyTaxBenefit,
                        IsWorkingHolidayMaker = weEmp.FlatRateThreshold > 0 ? true : false,
                        TFNDateSigned = weEmp.TFNDeclarationDate != null && weEmp.TFNDeclarationDate > DateTime.MinValue ? weEmp.TFNDeclarationDate : null,
                        NormalRate = weEmp.DefaultPayRateAmount
                    };
                    empView.EmployeeDetail.Add(empDetails);

                    // A bank row is kept only if it is non-null, has PayMethod "bank" in any
                    // letter case, and carries both a BSB and an account name. Rows with any other
                    // pay method are skipped without a code.
                    empView.EmployeeBanks = new List<EmployeeBankView>();
                    foreach (var wBank in weEmp.WeEmployeeBank)
                    {
                        // PayMethod is lower-cased before any null check on it, so a row with a
                        // null PayMethod throws and the outer catch returns null for the whole
                        // list.
                        if (wBank != null && wBank.PayMethod.ToLower() == "bank" && wBank.BSB != null && wBank.AccountName != null)
                        {
                            var eBank = new EmployeeBankView();
                            // The helper fills eBank in place. If it fails partway, the partly
                            // filled view is still added below and only the exit code records the
                            // failure.
                            MapWeSubBankView(wBank, eBank, out McsSaExitCode exitCode);
                            if (exitCode != McsSaExitCode.OK)
                            {
                                mcsExitCodes = exitCode;
                            }
                            if (eBank != null)
                            {
                                empView.EmployeeBanks.Add(eBank);
                            }
                        }
                    }

                    empView.EmployeeAddDeds = new List<EmployeeAddDedView>();
                    // Unlike banks, every allowance row is mapped and added, including a null one,
                    // which the helper leaves as an empty EmployeeAddDedView.
                    foreach (var wAll in weEmp.WeEmployeeAllowance)
                    {
                        var eAll = new EmployeeAddDedView();
                        MapWeSubAddDedView(wAll, eAll, out McsSaExitCode exitCode);
                        if (exitCode != McsSaExitCode.OK)
                        {
                            mcsExitCodes = exitCode;
                        }
                        empView.EmployeeAddDeds.Add(eAll);
                    }

                    empView.EmployeeSuperConts = new List<EmployeeSuperContView>();
                    // Super rows follow the allowance pattern, and each one is added even when its
                    // helper reported a failure.
                    foreach (var wSup in weEmp.WeEmployeeSuper)
                    {
                        var eSup = new EmployeeSuperContView();
                        MapWeSubSuperView(wSup, eSup, out McsSaExitCode exitCode);
                        if (exitCode != McsSaExitCode.OK)
                        {
                            mcsExitCodes = exitCode;
                        }
                        empView.EmployeeSuperConts.Add(eSup);
                    }

                    empView.EmployeeLeaves = new List<EmployeeLeaveView>();
                    foreach (var wLve in weEmp.WeEmployeeLeave)
                    {
                        var eLve = new EmployeeLeaveView();
                        // The names come from the parent employee because the leave helper copies
                        // only leave fields. They are set first, and the helper never overwrites
                        // them.
                        eLve.FirstName = weEmp.FirstName;
                        eLve.Surname = weEmp.LastName;
                        MapWeLeaveView(wLve, eLve, out McsSaExitCode exitCode);
                        if (exitCode != McsSaExitCode.OK)
                        {
                            mcsExitCodes = exitCode;
                        }
                        empView.EmployeeLeaves.Add(eLve);
                    }

                    // default email address
                    if (weEmp.DefaultEmail != null)
                    {
                        // The email list is created only here, so this method never assigns
                        // EmployeeEmails for an employee without a DefaultEmail.
                        empView.EmployeeEmails = new List<EmployeeEmailView>();
                        // UseForPayslips and UseForPaymentSummaries both take the same
                        // case-insensitive comparison with DefaultEmailUsedForPayslips. The email
                        // type is always the description of EmailType.Personal.
                        var empEmail = new EmployeeEmailView
                        {
                            EmpCode = weEmp.EmployeeNo,
                            EmailAddress = weEmp.DefaultEmail,
                            UseAsDefault = true,
                            UseForPayslips = (weEmp.DefaultEmail?.ToLower().Equals(weEmp.DefaultEmailUsedForPayslips?.ToLower()) ?? false) ? true : false,
                            UseForPaymentSummaries = (weEmp.DefaultEmail?.ToLower().Equals(weEmp.DefaultEmailUsedForPayslips?.ToLower()) ?? false) ? true : false,
                            EmailType = Utils.GetEnumDescription(Constants.EmailType.Personal)
                        };
                        empView.EmployeeEmails.Add(empEmail);
                    }

                    empViewList.Add(empView);
                }
            }
            catch
            {
                empViewList = null;
            }
            return empViewList;
        }

        /// <summary>
        /// Map Employee Bank Details giving from WE into MCS Employee Bank View
        /// </summary>
        public static void MapWeSubBankView(WeEmployeeBankView wbv, EmployeeBankView ebv, out McsSaExitCode mcsExitCodes)
        {
            // Stays OK when wbv is null, and only an exception turns it into CannotReadHeader.
            mcsExitCodes = McsSaExitCode.OK;
            try
            {
                if (wbv == null)
                {
                    // This reassigns only the local parameter, so the caller's reference still
                    // points to the unfilled view.
                    ebv = null;
                    return;
                }

                ebv.EmpCode = wbv.EmployeeNo;
                ebv.Order = wbv.Sequence;
                ebv.BankName = wbv.Bank;
                // Dashes are stripped from the BSB, so "123-456" becomes "123456". A null BSB
                // throws here and the catch reports CannotReadHeader, leaving the fields above
                // already filled.
                ebv.BSBCode = wbv.BSB.Replace("-", "");
                ebv.AccountName = wbv.AccountName;
                ebv.AccountNumber = wbv.AccountNo;
                // A null Amount stays null, and any other value is converted to decimal.
                ebv.PayAmount = wbv.Amount == null ? (decimal?)null : (decimal)wbv.Amount.GetValueOrDefault();
                ebv.BalanceOfPay = wbv.Default;
            }
            catch
            {
                // All four forward helpers use this same code for any exception, so the value
                // alone does not show which section failed.
                mcsExitCodes = McsSaExitCode.CannotReadHeader;
            }
        }

        /// <summary>
        /// Map Employee Allowance Details giving from WE into MCS Employee Allowance View
        /// </summary>
        public static void MapWeSubAddDedView(WeEmployeeAllowanceView wav, EmployeeAddDedView eav, out McsSaExitCode mcsExitCodes)
        {
            // A null wav returns early with OK and leaves eav at its constructor defaults.
            mcsExitCodes = McsSaExitCode.OK;
            try
            {
                if (wav == null)
                {
                    return;
                }

                eav.EmpCode = wav.EmployeeNo;
                eav.AddDedCode = wav.AllowanceKey;
                eav.CostAccount = wav.Department;
                // Active becomes a decimal Standard, with null staying null.
                // MapWeChangeEmpAllowanceView turns Standard back into a bool by testing whether
                // it is above zero.
                eav.Standard = wav.Active == null ? (decimal?)null : (decimal)wav.Active.GetValueOrDefault();
                eav.LoadFromRegister = wav.OverrideDefault;
                eav.Value = wav.Amount == null ? (decimal?)null : (decimal)wav.Amount.GetValueOrDefault();
            }
            catch
            {
                mcsExitCodes = McsSaExitCode.CannotReadHeader;
            }
        }

        /// <summary>
        /// Map Employee Super Contribution Details giving from WE into MCS Employee Super Cont View
        /// </summary>
        public static void MapWeSubSuperView(WeEmployeeSuperView wsv, EmployeeSuperContView esv, out McsSaExitCode mcsExitCodes)
        {
            mcsExitCodes = McsSaExitCode.OK;
            try
            {
                if (wsv == null)
                {
                    return;
                }
                esv.EmpCode = wsv.EmployeeNo;
                esv.FundCode = wsv.SuperFund;
                esv.MembershipNumber = wsv.MembershipNo;
                // t is the int the lookup returns for ContributionType against
                // WeSuperContributionType descriptions. At -1 or less, esv.ContributionType is
                // left unassigned. Any other value is cast to the enum and stored as its ToString.
                var t = Utils.GetEnumValueFromDescription(wsv.ContributionType, typeof(Constants.WeSuperContributionType));
                if (t > -1)
                {
                    esv.ContributionType = ((Constants.WeSuperContributionType)t).ToString();
                }
                esv.ContributionCode = string.Empty;
                esv.ContributionAmount = wsv.Contribution == null ? (decimal?)null : (decimal)wsv.Contribution.GetValueOrDefault();
                // Join and out dates of DateTime.MinValue become null, like the employee dates.
                esv.DateJoined = wsv.JoinDate != null && wsv.JoinDate > DateTime.MinValue ? wsv.JoinDate : null;
                esv.DateTerminated = wsv.OutDate != null && wsv.OutDate > DateTime.MinValue ? wsv.OutDate : null;
            }
            catch
            {
                mcsExitCodes = McsSaExitCode.CannotReadHeader;
            }
        }

        /// <summary>
        /// Map Employee Leave Details giving from WE into MCS Employee Leave View
        /// </summary>
        public static void MapWeLeaveView(WeEmployeeLeaveView wlv, EmployeeLeaveView elv, out McsSaExitCode mcsExitCodes)
        {
            // Leave fields are copied one-to-one with no conversion. A null wlv returns with OK
            // and leaves elv holding only the names the caller set.
            mcsExitCodes = McsSaExitCode.OK;
            try
            {
                if (wlv == null)
                {
                    return;
                }
                elv.EmpCode = wlv.EmployeeNo;
                elv.LeaveType = wlv.LeaveType;
                elv.Terminated = wlv.Terminated;
                elv.TerminationDate = wlv.TerminationDate;
                elv.LeaveCode = wlv.LeaveCode;
                elv.PostEntDate = wlv.PostEntDate;
                elv.PostEntDays = wlv.PostEntDays;
                elv.PostEntHours = wlv.PostEntHours;
                elv.PostProDate = wlv.PostProDate;
                elv.PostProDays = wlv.PostProDays;
                elv.PostProHours = wlv.PostProHours;
                elv.CurrentAccrualDate = wlv.CurrentAccrualDate;
                elv.CurrentAccrualHours = wlv.CurrentAccrualHours;
                elv.PreEntDays = wlv.PreEntDays;
                elv.PreEntHours = wlv.PreEntHours;
                elv.TakenDate = wlv.TakenDate;
                elv.TakenHours = wlv.TakenHours;
                elv.HoursPerDay = wlv.HoursPerDay;
                elv.DaysPerWeek = wlv.DaysPerWeek;
            }
            catch
            {
                mcsExitCodes = McsSaExitCode.CannotReadHeader;
            }
        }
        /// <summary>
        /// to send a change mapped from galnomex to we
        /// </summary>
        public static List<WeChangeEmployeeView> MapChangeEmpViewToWeChangeEmpView(this List<ChangeEmployeeView> changeEmpViewList, out McsSaExitCode mcsExitCodes)
        {
            // The reverse direction, from Galnomex change records to WE. Per-item failures go into
            // ErrorMessage on each change, and only a wider failure sets CannotReadHeader and
            // returns null.
            mcsExitCodes = McsSaExitCode.OK;
            // Gains one view per change record in input order, and is replaced by null if anything
            // outside the per-item helpers throws.
            var chgEmpViewList = new List<WeChangeEmployeeView>();

            try
            {
                foreach (var chgEmp in changeEmpViewList)
                {
                    // Phone descriptions are attached only to numbers that are present, with
                    // Telephone1 labelled "Home" and Telephone2 "Mobile". Birthday and
                    // EmploymentDate drop DateTime.MinValue values as in the forward mapping.
                    var chgEmpView = new WeChangeEmployeeView
                    {
                        ChangeEmployeeId = chgEmp.ChangeEmployeeId,
                        ChangeType = chgEmp.ChangeType,
                        ChangeStatus = chgEmp.ChangeStatus,
                        EmployeeNo = chgEmp.EmpCode,
                        FirstName = chgEmp.FirstName,
                        SecondName = chgEmp.MiddleName,
                        LastName = chgEmp.Surname,
                        Gender = chgEmp.Gender,
                        MaritalStatus = chgEmp.MaritalStatus,
                        Title = chgEmp.Title,
                        JobTitle = chgEmp.JobClassification,
                        HomeAddress = chgEmp.Street,
                        HomeCity = chgEmp.SuburbCity,
                        HomeState = chgEmp.State,
                        HomePostcode = chgEmp.Postcode,
                        HomeCountry = chgEmp.Country,
                        PostalAddress = chgEmp.PostalStreet,
                        PostalCity = chgEmp.PostalSuburbCity,
                        PostalState = chgEmp.PostalState,
                        PostalPostcode = chgEmp.PostalPostcode,
                        PostalCountry = chgEmp.PostalCountry,
                        Birthday = chgEmp.DateOfBirth != null && chgEmp.DateOfBirth > DateTime.MinValue ? chgEmp.DateOfBirth : null,
                        Location = chgEmp.Location,
                        PayPeriod = chgEmp.PayFrequency,
                        EmploymentDate = chgEmp.HiredDate != null && chgEmp.HiredDate > DateTime.MinValue ? chgEmp.HiredDate : null,
                        DefaultEmail = chgEmp.DefaultEmail,
                        DefaultEmailUsedForPayslips = chgEmp.DefaultEmailUsedForPayslips,
                        Telephone1 = chgEmp.Telephone1,
                        Telephone2 = chgEmp.Telephone2,
                        Telephone1Description = chgEmp.Telephone1 == null ? null : "Home",
                        Telephone2Description = chgEmp.Telephone2 == null ? null : "Mobile"
                    };

                    // Every detail row writes the same fields, so with several rows the last one
                    // wins, and with none these fields keep their defaults. A null row sets them
                    // to null, CanProvideTFNToSuperFund to false and DefaultPayRateKey to empty.
                    foreach (var chgEmpDetail in chgEmp.ChangeEmployeeDetailView)
                    {
                        chgEmpView.EmploymentCategory = chgEmpDetail?.EmploymentType;
                        // Null for a null row, a null date, or DateTime.MinValue or earlier;
                        // otherwise the detail's termination date.
                        chgEmpView.TerminateDate = chgEmpDetail == null || chgEmpDetail.TerminationDate == null || chgEmpDetail.TerminationDate <= DateTime.MinValue ? null : chgEmpDetail.TerminationDate;
                        chgEmpView.TerminateReason = chgEmpDetail?.TerminationReason;
                        chgEmpView.TaxFileNo = chgEmpDetail?.TFN;
                        chgEmpView.TaxKey = chgEmpDetail?.TaxScaleCode;
                        // True whenever TFNForSuper has any text. The forward mapping fills
                        // TFNForSuper only when this flag was true, so the two directions line up.
                        chgEmpView.CanProvideTFNToSuperFund = !string.IsNullOrEmpty(chgEmpDetail?.TFNForSuper);
                        // Inverts IsAustralianResident and keeps null as null, mirroring the
                        // forward mapping.
                        chgEmpView.NonAustralianResident = chgEmpDetail == null || chgEmpDetail.IsAustralianResident == null ? (bool?)null : !chgEmpDetail.IsAustralianResident;
                        chgEmpView.DefaultPayRateKey = string.Empty; // not supported in Galnomex
                    }

                    // A failed bank row is left out of the set, and its message goes to
                    // ErrorMessage instead.
                    chgEmpView.WeChangeEmployeeBankView = new HashSet<WeChangeEmployeeBankView>();
                    foreach (var chgEmpBank in chgEmp.ChangeEmployeeBankView)
                    {
                        var wchgEmpBank = new WeChangeEmployeeBankView();
                        MapWeChangeEmpSubBankView(chgEmpBank, wchgEmpBank, out string errMsg);
                        if (errMsg == null)
                        {
                            chgEmpView.WeChangeEmployeeBankView.Add(wchgEmpBank);
                        }
                        else
                        {
                            // This is a plain assignment, so a later bank failure replaces an
                            // earlier one and only the last bank message survives. Allowances and
                            // supers run afterwards and append to it.
                            chgEmpView.ErrorMessage = errMsg;
                        }
                    }


                    chgEmpView.WeChangeEmployeeAllowanceView = new HashSet<WeChangeEmployeeAllowanceView>();
                    foreach (var chgEmpAllow in chgEmp.ChangeEmployeeAddDedView)
                    {
                        var wchgEmpAllow = new WeChangeEmployeeAllowanceView();
                        MapWeChangeEmpAllowanceView(chgEmpAllow, wchgEmpAllow, out string errMsg);
                        if (errMsg == null)
                        {
                            chgEmpView.WeChangeEmployeeAllowanceView.Add(wchgEmpAllow);
                        }
                        else
                        {
                            // Appends with "; ", so an existing message "A" and a new error "B"
                            // give "A; B".
                            chgEmpView.ErrorMessage = chgEmpView.ErrorMessage != null ? (chgEmpView.ErrorMessage + "; " + errMsg) : errMsg;
                        }
                    }


                    chgEmpView.WeChangeEmployeeSuperView = new HashSet<WeChangeEmployeeSuperView>();
                    foreach (var chgEmpSuper in chgEmp.ChangeEmployeeSuperContView)
                    {
                        var wchgEmpSuper = new WeChangeEmployeeSuperView();
                        MapWeChangeEmpSuperView(chgEmpSuper, wchgEmpSuper, out string errMsg);
                        if (errMsg == null)
                        {
                            chgEmpView.WeChangeEmployeeSuperView.Add(wchgEmpSuper);
                        }
                        else
                        {
                            chgEmpView.ErrorMessage = chgEmpView.ErrorMessage != null ? (chgEmpView.ErrorMessage + "; " + errMsg) : errMsg;
                        }
                    }

                    chgEmpViewList.Add(chgEmpView);
                }
            }
            catch
            {
                // Only failures outside the helpers land here, such as a null child list on a
                // change record, because the helpers catch their own exceptions.
                mcsExitCodes = McsSaExitCode.CannotReadHeader;
                chgEmpViewList = null;
            }
            return chgEmpViewList;
        }
        /// <summary>
        /// Fills wcbv in place from a bank change and reports any exception as its message in
        /// errMsg. A null cbv returns with errMsg null, so the caller adds the still-empty wcbv to
        /// its set.
        /// </summary>
        public static void MapWeChangeEmpSubBankView(ChangeEmployeeBankView cbv, WeChangeEmployeeBankView wcbv, out string errMsg)
        {
            errMsg = null;
            try
            {
                if (cbv == null)
                {
                    return;
                }

                wcbv.ChangeEmployeeId = cbv.ChangeEmployeeId;
                wcbv.Sequence = cbv.Order;
                wcbv.Bank = cbv.BankName;
                // Dashes are removed as in the forward mapping. A null BSBCode throws, and its
                // message becomes errMsg while the earlier fields stay filled.
                wcbv.BSB = cbv.BSBCode.Replace("-", string.Empty);
                wcbv.AccountName = cbv.AccountName;
                wcbv.AccountNo = cbv.AccountNumber;
                // The decimal amount narrows to Single, so digits beyond float precision are lost;
                // null stays null.
                wcbv.Amount = cbv.PayAmount == null ? (Single?)null : (Single)cbv.PayAmount.GetValueOrDefault();
                wcbv.Default = cbv.BalanceOfPay;
                // Every mapped bank row goes out with pay method "Bank" and change type "Add",
                // whatever the source record's change type.
                wcbv.PayMethod = "Bank";
                wcbv.ChangeType = "Add";
            }
            catch(Exception ex)
            {
                errMsg = ex.Message;
            }
        }
        /// <summary>
        /// Uses the same in-place pattern as the bank helper: an exception becomes errMsg, and a
        /// null cav leaves wcav empty with no error.
        /// </summary>
        public static void MapWeChangeEmpAllowanceView(ChangeEmployeeAddDedView cav, WeChangeEmployeeAllowanceView wcav, out string errMsg)
        {
            errMsg = null;
            try
            {
                if(cav == null)
                {
                    return;
                }

                wcav.ChangeEmployeeId = cav.ChangeEmployeeId;
                wcav.AllowanceKey = cav.AddDedCode;
                // Active is true only for a Standard above zero, so null and 0 both give false and
                // 1 gives true.
                wcav.Active = cav.Standard == null ? false : cav.Standard > 0;
                // Value narrows from decimal to float, with null staying null.
                wcav.Amount = cav.Value == null ? (float?)null : (float)cav.Value.GetValueOrDefault();
                wcav.OverrideDefault = cav.LoadFromRegister;
            }
            catch(Exception ex)
            {
                errMsg = ex.Message;
            }
        }
        /// <summary>
        /// Uses the same in-place pattern for super contributions: an exception's message becomes
        /// errMsg, and a null csv leaves wcsv empty.
        /// </summary>
        public static void MapWeChangeEmpSuperView(ChangeEmployeeSuperContView csv, WeChangeEmployeeSuperView wcsv, out string errMsg)
        {
            errMsg = null; 
            try
            {
                if (csv == null)
                {
                    return;
                }

                wcsv.ChangeEmployeeId = csv.ChangeEmployeeId;
                wcsv.SuperFund = csv.FundCode;
                wcsv.MembershipNo = csv.MembershipNumber;
                wcsv.Contribution = csv.ContributionAmount == null ? (Single?)null : (Single)csv.ContributionAmount.GetValueOrDefault();
                // Enum.Parse reads ContributionType as an ESuperContributionType name or number,
                // and GetName turns it back into the declared name, so an exact-case name maps to
                // itself. A null, empty or unknown name throws, and that message becomes errMsg
                // while the earlier fields stay filled. A numeric string with no matching member
                // gives null.
                wcsv.ContributionType = Enum.GetName(typeof(EmployeeEnums.ESuperContributionType), (EmployeeEnums.ESuperContributionType)Enum.Parse(typeof(EmployeeEnums.ESuperContributionType), csv.ContributionType));
                // JoinDate drops DateTime.MinValue, like the other dates.
                wcsv.JoinDate = csv.DateJoined != null && csv.DateJoined > DateTime.MinValue ? csv.DateJoined : null;
            }
            catch(Exception ex)
            {
                errMsg = ex.Message;
            }
        }
    }
}
