/*
 * Checks the payroll database layer and its helpers without a real Access file and without the
 * Windows leave calculator. The first test builds the NHibernate session factory from a context
 * that names a database path. It then inspects the factory's metadata, through the TableOf helper,
 * for mappings, table names and identifier columns. The other tests cover serialising a pay event
 * payload, reading leave from a script that poses as the calculator on the search path, and the
 * long service entitlement date and daily accrual rate calculations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvlaVo;
using EvlaVo.Entities;
using SbrConnectUtilsLib;
using EvlaVo.Utils;
using NHibernate.Persister.Entity;
using WebApiViewModels;
using WebApiViewModels.FenteVikPayrollViewModels;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.SbrViewModels;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt0004;
using Xunit;

namespace Tests
{
    public class EvlaVoTests
    {
        [Fact]
        public void SessionFactoryMapsEveryEntityAndViewTheManagersQuery()
        {
            Assert.Equal(@"Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=False;Jet OLEDB:Database Password=db secret;Data Source=C:\Payroll\payroll.mdb",
                ConfigurationHelper.GetConnectionString(@"C:\Payroll\payroll.mdb"));

            // Built without opening the file: the Jet OLE DB provider exists only on Windows.
            using (var factory = WeHelper.CreateSessionFactory(new FenteVikDbContext { WePayrollDbFullName = @"C:\Payroll\payroll.mdb" }))
            {
                // Each entity and view type listed here must be known to the factory, since
                // GetClassMetadata gives null for a type it has no mapping for.
                foreach (var type in new[]
                {
                    typeof(WeStagedEmployee), typeof(WeStagedLeaveApplication), typeof(SbrHeader), typeof(SbrConnection), typeof(SbrDocumentLink),
                    typeof(WeEmployeeView), typeof(WeEmployeeBasicView), typeof(WeEmployeeDetailView), typeof(WeLeaveTypeView), typeof(AwardLeave),
                    typeof(WeLslAccrualRateView), typeof(WeEmpLslEntitledDateView), typeof(EmployeeLeaveForecastView), typeof(PayAdvicePDFView),
                    typeof(PayEvnt0002View), typeof(PayEvnt0002EmpView), typeof(PayEvnt0002EmpEtpView), typeof(PayEvnt0002EmpAllowanceItemView),
                    typeof(PayEvnt0002EmpDeductionItemView), typeof(PayEvnt0003View), typeof(PayEvnt0003EmpView), typeof(PayEvnt0003EmpEtpView),
                    typeof(PayEvnt0003EmpAllowanceItemView), typeof(PayEvnt0003EmpDeductionItemView), typeof(PayEvnt0004View), typeof(PayEvnt0004EmpView),
                    typeof(PayEvnt0004EmpIncomeStreamView), typeof(PayEvnt0004EmpAllowanceItemView), typeof(PayEvnt0004EmpDeductionItemView),
                    typeof(PayEvnt0004EmpEtpView), typeof(PayEvnt0004EmpLumpSumPaymentView), typeof(PayEvnt0004EmpPaidLeaveView),
                    typeof(PayEvnt0004EmpRfbView), typeof(PayEvnt0004EmpSalarySacrificeView), typeof(PayEvnt0004EmpSuperEntitlementYtdView),
                })
                {
                    Assert.True(factory.GetClassMetadata(type) != null, type.Name + " is not mapped");
                }

                // Tables follow the Access file's names: the We prefix goes, the staged children
                // and the pay event read by id have their own.
                Assert.Equal("StagedEmployee", TableOf(factory, typeof(WeStagedEmployee)));
                Assert.Equal("StagedEmpBank", TableOf(factory, typeof(WeStagedEmployeeBank)));
                Assert.Equal("StagedLeavePlan", TableOf(factory, typeof(WeStagedLeaveApplication)));
                Assert.Equal("Stp2PayEvnt", TableOf(factory, typeof(PayEvnt0004View)));
                // PayEvnt0004View keys on Id while PayEvnt0002View keys on idPayEvnt, so each
                // identifier column is checked separately.
                Assert.Equal("Id", ((AbstractEntityPersister)factory.GetClassMetadata(typeof(PayEvnt0004View))).IdentifierColumnNames[0]);
                Assert.Equal("idPayEvnt", ((AbstractEntityPersister)factory.GetClassMetadata(typeof(PayEvnt0002View))).IdentifierColumnNames[0]);
            }
        }

        /// <summary>
        /// Reads the table name held by the type's persister and trims square brackets from both
        /// ends, so "[StagedEmployee]" compares as "StagedEmployee"; an unmapped type ends in a
        /// NullReferenceException.
        /// </summary>
        private static string TableOf(NHibernate.ISessionFactory factory, Type type)
        {
            return ((AbstractEntityPersister)factory.GetClassMetadata(type)).TableName.Trim('[', ']');
        }

        [Fact]
        public void EmployerPayloadDeclaresTheNamespaceTheSchemaLocationIsAddedAfter()
        {
            // Builds the employer payload from a view with only its id set, then serialises it
            // with the pay event namespace set so the tns prefix gets declared.
            var payEvnt = SbrUtilsPAYEVNT0004.GeneratePayEvntPayloadDb(new PayEvnt0004View { idPayEvnt = 7 }, false);
            var xml = SbrUtilsPAYEVNT0004.SerializeToString(typeof(PAYEVNT0004), payEvnt, PAYEVNT0004NameSpaces.GetNameSpaces());

            // WePayEvnt0004Controller inserts xsi:schemaLocation right after this exact text.
            Assert.Contains("xmlns:tns=\"http://www.sbr.gov.au/ato/payevnt\"", xml);
        }

        [Fact]
        public void LeaveForAnEmployeeIsReadFromTheCalculatorsOutput()
        {
            // The calculator is a Windows program; a script of the same name stands for it and
            // answers with the arguments it was given.
            var folder = TestEnvironment.NewFolder();
            // The script takes the calculator's exact file name so the search path below resolves
            // to it instead of to any real program.
            var calculator = Path.Combine(folder, "WELeaveCalcConsole.exe");
            // The script echoes its second and third arguments as the employee number and leave
            // type, and its argument count as the entitlement, so the JSON shows exactly what was
            // passed.
            File.WriteAllText(calculator, "#!/bin/sh\nprintf '{\"EmployeeNo\":\"%s\",\"EmployeeLeaveList\":[{\"LeaveType\":\"%s\",\"LeaveEntitled\":%s}]}\\n' \"$2\" \"$3\" \"$#\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + calculator).WaitForExit();
            // Putting the folder first on PATH makes this script win over any other program of
            // that name.
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            var leave = new FenteVikLeave().WEGetLeaveForEmployeeAndDate(@"C:\Payroll Data\", "E 100", new DateTime(2024, 3, 5));

            Assert.Equal("E 100", leave.EmployeeNo);
            // The date arrives as the third argument in yyyyMMdd form, so 5 March 2024 becomes
            // 20240305.
            Assert.Equal("20240305", leave.EmployeeLeaveList[0].LeaveType);
            // The path with a space and a trailing backslash stays one argument.
            Assert.Equal(3, leave.EmployeeLeaveList[0].LeaveEntitled);
        }

        [Fact]
        public void LongServiceEntitlementDateCountsFromEmploymentOrAwardDate()
        {
            // With EntitlementCalcDate 0 the period counts from EmploymentDate: 31 January 2020
            // plus 18 months gives 31 July 2021, and the earlier award date is ignored.
            var fromEmployment = new WeEmpLslEntitledDateView
            {
                EntitlementCalcDate = 0, EntitlementUnit = (int)EWeEntitlementUnit.Month, EntitlementPeriod = 18,
                EmploymentDate = new DateTime(2020, 1, 31), AwardDate = new DateTime(2019, 1, 1),
            };
            Assert.Equal(new DateTime(2021, 7, 31), WeLeaveTypeHelper.GetEntitlementDate(fromEmployment));

            // With EntitlementCalcDate 1 the award date is the start: 1 January 2019 plus 10 years
            // gives 1 January 2029.
            var fromAward = new WeEmpLslEntitledDateView
            {
                EntitlementCalcDate = 1, EntitlementUnit = (int)EWeEntitlementUnit.Year, EntitlementPeriod = 10,
                EmploymentDate = new DateTime(2020, 1, 31), AwardDate = new DateTime(2019, 1, 1),
            };
            Assert.Equal(new DateTime(2029, 1, 1), WeLeaveTypeHelper.GetEntitlementDate(fromAward));

            // A view with only a period set, and no unit or dates, yields no entitlement date.
            Assert.Null(WeLeaveTypeHelper.GetEntitlementDate(new WeEmpLslEntitledDateView { EntitlementPeriod = 10 }));
        }

        [Fact]
        public void DailyAccrualRateUsesThePreEligibilityTierUntilTheEmployeeIsEligible()
        {
            // The first tier covers employees under 3650 days and accrues at 3.65; the second tier
            // has a 999999-day threshold and the annual salary type.
            var tiers = new List<WeLslAccrualRateView>
            {
                new WeLslAccrualRateView { DaysEmployed = 3650, Rate = 3.65, CalculationType = (int)EWeLslAccrualCalculationType.Accrual, EmploymentDate = DateTime.UtcNow.AddDays(-10) },
                new WeLslAccrualRateView { DaysEmployed = 999999, Rate = 365, CalculationType = (int)EWeLslAccrualCalculationType.AnnualSalary },
            };
            // Ten days employed is under the 3650-day threshold, so the first tier applies; the
            // expected 0.01 a day matches its 3.65 spread over 365 days.
            Assert.Equal(0.01, WeLeaveTypeHelper.GetDailyAccrualRate(tiers).Value, 10);

            // Moving the employment date back 3651 days passes the threshold, so the second tier
            // applies and the expected value becomes 12.
            tiers[0].EmploymentDate = DateTime.UtcNow.AddDays(-3651);
            Assert.Equal(12, WeLeaveTypeHelper.GetDailyAccrualRate(tiers).Value, 10);

            // Without a pre-eligibility tier the eligible tier applies; without that either, 0.
            Assert.Equal(12, WeLeaveTypeHelper.GetDailyAccrualRate(new List<WeLslAccrualRateView> { tiers[1] }).Value, 10);
            Assert.Equal(0, WeLeaveTypeHelper.GetDailyAccrualRate(new List<WeLslAccrualRateView>()).Value);
        }
    }
}
