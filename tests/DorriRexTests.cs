using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DorriRex.Controllers;
using DorriRex.Entities;
using DorriRex.Managers;
using DorriRex.Mappings;
using DorriRex.Utils;
using FluentNHibernate.Automapping;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using FluentNHibernate.Conventions.Helpers;
using NHibernate.Cfg;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.SbrViewModels;
using Xunit;

namespace Tests
{
    public class DorriRexTests
    {
        // The server is a setting: the configurations point at 127.0.0.1 and are only built, never connected.
        private static MsSqlConfiguration Database(string databaseName) =>
            MsSqlConfiguration.MsSql2005.ConnectionString(c => c.Server("127.0.0.1").Database(databaseName).Username("sa").Password("x"));

        // The mappings of Helper.CreatePayrollSession, its connection settings aside.
        private static Configuration PayrollConfiguration()
        {
            // One AutoMappingConfiguration serves both automap sources. Types automapped from
            // StagedEmployee's assembly cascade all, load lazily and get
            // StringColumnLengthConvention; those from EmployeeView's assembly cascade none, load
            // eagerly and ignore EmployeeBankView as a base. BuildConfiguration stops before any
            // session factory, so nothing connects.
            var cfg = new AutoMappingConfiguration();
            return Fluently.Configure().Database(Database("Valbedor"))
                .Mappings(m => m.FluentMappings.AddFromAssemblyOf<StagedEmployee>().Conventions.AddFromAssemblyOf<StagedEmployee>())
                .Mappings(m => m.AutoMappings.Add(AutoMap.AssemblyOf<StagedEmployee>(cfg).Conventions.Add<StringColumnLengthConvention>().Conventions.AddFromAssemblyOf<StagedEmployee>()
                        .Conventions.Add(DefaultCascade.All(), DynamicUpdate.AlwaysTrue(), DynamicInsert.AlwaysTrue(), DefaultLazy.Always()))
                    .Add(AutoMap.AssemblyOf<EmployeeView>(cfg).Conventions.AddFromAssemblyOf<StagedEmployee>()
                        .IgnoreBase<EmployeeBankView>()
                        .Conventions.Add(DefaultCascade.None(), DynamicUpdate.AlwaysTrue(), DynamicInsert.AlwaysTrue(), DefaultLazy.Never())))
                .BuildConfiguration();
        }

        // The mappings of Helper.CreateCommonSession.
        private static Configuration CommonConfiguration()
        {
            // Unlike the payroll configuration, fluent maps here take foreign key columns named
            // with an ID suffix, and the automaps add neither the string length convention nor
            // cascade or dynamic insert and update settings; only the EmployeeView automap is set
            // to load eagerly.
            var cfg = new AutoMappingConfiguration();
            return Fluently.Configure().Database(Database("ValbedorCommon"))
                .Mappings(m => m.FluentMappings.AddFromAssemblyOf<StagedEmployee>().Conventions.Add<FluentNHibernate.Conventions.ForeignKeyConvention>(ForeignKey.EndsWith("ID")))
                .Mappings(m => m.AutoMappings.Add(AutoMap.AssemblyOf<StagedEmployee>(cfg).Conventions.AddFromAssemblyOf<StagedEmployee>())
                    .Add(AutoMap.AssemblyOf<EmployeeView>(cfg).Conventions.AddFromAssemblyOf<StagedEmployee>().Conventions.Add(DefaultLazy.Never())))
                .BuildConfiguration();
        }

        /// <summary>
        /// Finds a class mapping by short type name: null when nothing is mapped under that name,
        /// and an exception if two mapped classes share it.
        /// </summary>
        private static NHibernate.Mapping.PersistentClass Mapping(Configuration cfg, string typeName) =>
            cfg.ClassMappings.SingleOrDefault(m => m.MappedClass.Name == typeName);

        // Every entity and view that the payroll managers query, Get or AddEntity.
        private static readonly string[] PayrollQueried =
        {
            "AnnualisedSalImportHeader", "CompanyDefaultSuperView", "DeletedEmployeesView", "Employee", "EmployeeBasicView",
            "EmployeeCodeChangesView", "EmployeeCodesForFrequencyView", "EmployeeDetailView", "EmployeeLeaveBalanceChangesSinceView",
            "EmployeeLeaveBalanceSummaryChangedSinceView", "EmployeeLeaveView", "EmployeeTransactionSummaryView", "EmployeeView",
            "LeaveApplication", "LeaveBalanceExportView", "LeaveConfig", "LeavePlanning", "LeaveReason", "LeaveReasonView",
            "NzStudentLoanView", "PayAdviceSummaryIdsView", "PayAdviceSummaryView", "PayAdviceSummaryWithZalsaZoIdView", "PayClassView",
            "PayEvnt0002EmpAllowanceItemView", "PayEvnt0002EmpDeductionItemView", "PayEvnt0002EmpEtpView", "PayEvnt0002EmpView", "PayEvnt0002View",
            "PayEvnt0003EmpAllowanceItemView", "PayEvnt0003EmpDeductionItemView", "PayEvnt0003EmpEtpView", "PayEvnt0003EmpView", "PayEvnt0003View",
            "PayEvnt0004EmpAllowanceItemView", "PayEvnt0004EmpDeductionItemView", "PayEvnt0004EmpEtpView", "PayEvnt0004EmpIncomeStreamView",
            "PayEvnt0004EmpLumpSumPaymentView", "PayEvnt0004EmpPaidLeaveView", "PayEvnt0004EmpRfbView", "PayEvnt0004EmpSalarySacrificeView",
            "PayEvnt0004EmpSuperEntitlementYtdView", "PayEvnt0004EmpView", "PayEvnt0004View", "PayPeriodDetailView", "PaymentSummaryDataView",
            "PayrollLeaveReasons", "PeriodEndDatesView", "Person", "SbrConnection", "SbrHeader", "StagedEmployee", "SuperFundView",
            "TaxScaleView", "Tfnd0003PayrollCompanyView", "Tfnd0003TfnDecView", "Users", "AddDeductView",
        };

        // Every entity and view that the managers read or save through the common session.
        private static readonly string[] CommonQueried =
        {
            "PayAdvicePDFView", "PayAdvicePDFIdsView", "PayAdvicePDFDetailView", "PaymentSummaryPDFView", "PaymentSummaryIdsView",
            "PDFAttachmentView", "TransImport",
        };

        [Fact]
        public void PayrollAndCommonMappings_HoldEveryTypeTheManagersQuery()
        {
            var payroll = PayrollConfiguration();
            var common = CommonConfiguration();

            // A session factory checks every association; reading the server's keywords is turned
            // off so that building it does not connect.
            foreach (var cfg in new[] { payroll, common })
            {
                cfg.SetProperty("hbm2ddl.keywords", "none");
                // The factory is disposed at once, as only the check made while building it is
                // wanted; a failed check throws and fails the test.
                cfg.BuildSessionFactory().Dispose();
            }

            // Filtering to the missing names makes a failure list them, where a single Assert.True
            // would not.
            Assert.Empty(PayrollQueried.Where(name => Mapping(payroll, name) == null));
            Assert.Empty(CommonQueried.Where(name => Mapping(common, name) == null));
            // EmployeeView's child lists load with it, joined by EmpCode; banks and leaves do not.
            var employeeLists = payroll.CollectionMappings.Where(c => c.Owner.MappedClass == typeof(EmployeeView)).ToList();
            // Exactly five collections belong to EmployeeView; adding or removing one there
            // changes this count.
            Assert.Equal(5, employeeLists.Count);
            // Compares each collection's key column, the property its key refers to and its lazy
            // flag as one tuple: EmpCode keys to EmpCode, not to the owner's id, and the list
            // loads eagerly.
            Assert.All(employeeLists, c => Assert.Equal(("EmpCode", "EmpCode", false), (c.Key.ColumnIterator.Single().Text, c.ReferencedPropertyName, c.IsLazy)));
        }

        /// <summary>
        /// The expected names are not all a prefix plus the type name: LeaveApplication reads
        /// _iptblFinaliseLeaveApplication, StagedEmployeeAddRates has idStagedEmployeeAddRate, and
        /// EmployeeBasicView's id is idEmployee.
        /// </summary>
        [Theory]
        [InlineData("StagedEmployeeBank", "_iptblStagedEmployeeBank", "idStagedEmployeeBank")]
        [InlineData("StagedEmployeeAddRates", "_iptblStagedEmployeeAddRates", "idStagedEmployeeAddRate")]
        [InlineData("LeaveApplication", "_iptblFinaliseLeaveApplication", "idFinaliseLeaveApplication")]
        [InlineData("LeaveReason", "_iptblLeaveReasons", "idLeaveReason")]
        [InlineData("EmployeeCodesForFrequencyView", "pvAPIEmployeeCodesForFrequencyView", "idEmployeeCodesForFrequency")]
        [InlineData("EmployeeBasicView", "pvAPIEmployeeBasicView", "idEmployee")]
        [InlineData("PayAdvicePDFIdsView", "pvAPIPayAdvicePDFIdsView", "idAttachment")]
        [InlineData("PayEvnt0003EmpView", "pvAPIPayEvnt0003EmpView", "idPayEvnt0003Emp")]
        public void PayrollConventions_NameTablesAndIds(string typeName, string table, string idColumn)
        {
            // A type that is not mapped gives null here, and the test then fails on the next line
            // with a NullReferenceException.
            var mapping = Mapping(PayrollConfiguration(), typeName);

            Assert.Equal(table, mapping.Table.Name);
            Assert.Equal(idColumn, mapping.Identifier.ColumnIterator.Single().Text);
        }

        [Fact]
        public void StringColumnLengthConvention_WidensStringsWithoutALengthOfTheirOwn()
        {
            // ColumnIterator yields selectables, so the single EmpCode column is cast to Column to
            // read its length.
            var column = (NHibernate.Mapping.Column)Mapping(PayrollConfiguration(), "StagedEmployee")
                .GetProperty("EmpCode").ColumnIterator.Single();

            // EmpCode has no length of its own, so it takes the 10000 that
            // StringColumnLengthConvention sets.
            Assert.Equal(10000, column.Length);
        }

        [Fact]
        public void ClassMappedViews_ReadTheirColumnsFromTheSqlTexts()
        {
            var payroll = PayrollConfiguration();
            var payClass = Mapping(payroll, "PayClassView");

            // A view mapped by class reads a SQL text as a subselect; PayClassView's text selects
            // from _iptblPayClasses and takes an :offset named parameter.
            Assert.Contains("from _iptblPayClasses", payClass.Table.Subselect);
            Assert.Contains(":offset", payClass.Table.Subselect);
            // Each column a map reads is one its text selects.
            foreach (var mapping in new[] { payClass, Mapping(payroll, "LeaveReasonView") })
            {
                // Each mapped column name must appear in the subselect as a whole word, case
                // ignored; a column the text does not select is listed in the failure.
                Assert.Empty(mapping.Table.ColumnIterator.Select(column => column.Name)
                    .Where(column => !Regex.IsMatch(mapping.Table.Subselect, @"\b" + column + @"\b", RegexOptions.IgnoreCase)));
            }
        }

        [Fact]
        public void Resources_HoldEverySqlTextTheDesignerNames()
        {
            // Reads values by resource name, as the designer's properties do, from DorriRex's own
            // assembly.
            var resources = new ResourceManager("DorriRex.Properties.Resources", typeof(Helper).Assembly);
            // The designer class and its accessors are not public, so its static non-public string
            // properties give the resource names; its ResourceManager and Culture properties are
            // not strings and drop out.
            var names = typeof(Helper).Assembly.GetType("DorriRex.Properties.Resources")
                .GetProperties(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                .Where(p => p.PropertyType == typeof(string)).Select(p => p.Name).ToList();

            // 68 texts are expected; adding or removing a resource changes this count.
            Assert.Equal(68, names.Count);
            // A name whose resource is missing or blank is listed in the failure.
            Assert.Empty(names.Where(name => string.IsNullOrWhiteSpace(resources.GetString(name))));
            // ResourceHelper's employee texts must keep these parameter names.
            Assert.Contains("@Top", ResourceHelper.SpAPIEmployeeView);
            Assert.Contains("@UDF", ResourceHelper.SpAPIEmployeeChangedView);
            // The last changes are read from every table the audit tracks for an employee.
            Assert.Empty(AuditFieldMapping.TrackedTableNames.Where(table => !ResourceHelper.SpAPIAuditLogLastChangesView.Contains("'" + table + "'")));
        }

        /// <summary>
        /// A new PayEvnt0002View on each call, so a test can set more fields without touching
        /// another's copy; the registered agent fields are left unset.
        /// </summary>
        private static PayEvnt0002View PayEvent() => new PayEvnt0002View
        {
            idPayEvnt = 7,
            BmsId = "BMS-1",
            PayerAbn = "51824753556",
            PayerOrganisationName = "Galnomex Test Pty Ltd",
            PayerCountryCode = "au",
            PayUpdateDate = new DateTime(2024, 6, 28),
            PayeeRecordCount = 2,
            RunDateTimeStamp = new DateTime(2024, 6, 28, 10, 0, 0),
            SubmissionId = "SUB-7",
            FullFileReplacementIndicator = false,
            PayerTotalPaygwAmount = 1234.5,
            PayerTotalGrossPayments = 6000,
        };

        [Fact]
        public void GeneratePayEvntPayloadDb_WritesTheEmployerPayloadAndLeavesOutAnAbsentAgent()
        {
            var payEvnt = PayEvnt0002Controller.GeneratePayEvntPayloadDb(PayEvent());
            // Serialized to XML and parsed back; elements are matched by local name so the
            // payload's namespace does not matter.
            var xml = XDocument.Parse(new PayEvnt0002Controller().SerializeToString(payEvnt));

            Assert.Equal("51824753556", xml.Descendants().First(e => e.Name.LocalName == "AustralianBusinessNumberId").Value);
            // PayerTotalPaygwAmount 1234.5 is written as 1234.5, with no padding or rounding.
            Assert.Equal("1234.5", xml.Descendants().First(e => e.Name.LocalName == "PayAsYouGoWithholdingTaxWithheldA").Value);
            // With no registered agent fields set, the payload has no Int element at all rather
            // than an empty one.
            Assert.DoesNotContain(xml.Descendants(), e => e.Name.LocalName == "Int");

            // Setting the agent's ABN, declaration date and acceptance flag makes the Int element
            // appear.
            var withAgent = PayEvent();
            withAgent.IntRegisteredAgentAbn = "12345678901";
            withAgent.IntRegisteredAgentDeclarationDate = new DateTime(2024, 6, 28);
            withAgent.IntRegisteredAgentDeclarationAcceptanceIndicator = true;
            xml = XDocument.Parse(new PayEvnt0002Controller().SerializeToString(PayEvnt0002Controller.GeneratePayEvntPayloadDb(withAgent)));
            Assert.Contains(xml.Descendants(), e => e.Name.LocalName == "Int");
        }

        /// <summary>
        /// A new payee view per call, with no cessation date and no voluntary agreement amounts
        /// set.
        /// </summary>
        private static PayEvnt0002EmpView Employee() => new PayEvnt0002EmpView
        {
            idPayEvntEmp = 11,
            PayeeTFN = "123456782",
            PayeePayrollID = "E001",
            PayeeFamilyName = "Citizen",
            PayeeFirstName = "Jan",
            PeriodStartDate = new DateTime(2024, 6, 1),
            PeriodEndDate = new DateTime(2024, 6, 28),
            PayeeCommencementDate = new DateTime(2020, 1, 6),
            FinalEventIndicator = false,
            InbPayeeGrossPayments = 3000,
            InbPayeeTotalInbPaygwAmount = 600,
        };

        [Fact]
        public void GeneratePayEvntEmpPayloadDb_WritesOneElementPerItemAndOmitsEmptyCollections()
        {
            var etps = new List<PayEvnt0002EmpEtpView>
            {
                new PayEvnt0002EmpEtpView { EtpCode = "R", PayeeEtpPaymentDate = new DateTime(2024, 6, 28), PayeeTerminationPaymentTaxFreeComponent = 0, PayeeTerminationPaymentTaxableComponent = 5000, PayeeTotalEtpPaygwAmount = 1600 },
            };
            var allowances = new List<PayEvnt0002EmpAllowanceItemView>
            {
                new PayEvnt0002EmpAllowanceItemView { AllowanceType = "CD", PayeeAllowanceAmount = 50 },
                new PayEvnt0002EmpAllowanceItemView { AllowanceType = "TD", PayeeAllowanceAmount = 25 },
            };

            // One termination payment, two allowances and an empty deduction list.
            var payEvntEmp = PayEvnt0002Controller.GeneratePayEvntEmpPayloadDb(Employee(), etps, allowances, new List<PayEvnt0002EmpDeductionItemView>());
            var xml = XDocument.Parse(new PayEvnt0002Controller().SerializeToString(payEvntEmp));

            Assert.Equal("123456782", xml.Descendants().First(e => e.Name.LocalName == "TaxFileNumberId").Value);
            // One EmploymentTerminationPayment for the one ETP row, and one Allowance per
            // allowance row.
            Assert.Single(xml.Descendants().Where(e => e.Name.LocalName == "EmploymentTerminationPayment"));
            Assert.Equal(2, xml.Descendants().Count(e => e.Name.LocalName == "Allowance"));
            // An empty deduction list writes neither Deduction nor its collection element.
            Assert.DoesNotContain(xml.Descendants(), e => e.Name.LocalName == "Deduction" || e.Name.LocalName == "DeductionCollection");
            Assert.DoesNotContain(xml.Descendants(), e => e.Name.LocalName == "Onboarding");
            // A payee still employed has a start date and no end date.
            Assert.Equal("2020-01-06", xml.Descendants().First(e => e.Name.LocalName == "EmploymentStartD").Value);
            Assert.DoesNotContain(xml.Descendants(), e => e.Name.LocalName == "EmploymentEndD");
            var ceased = Employee();
            ceased.PayeeCessationDate = new DateTime(2024, 6, 28);
            // With PayeeCessationDate set to 28 June 2024 the end date appears, as 2024-06-28.
            xml = XDocument.Parse(new PayEvnt0002Controller().SerializeToString(PayEvnt0002Controller.GeneratePayEvntEmpPayloadDb(ceased, etps, allowances, new List<PayEvnt0002EmpDeductionItemView>())));
            Assert.Equal("2024-06-28", xml.Descendants().First(e => e.Name.LocalName == "EmploymentEndD").Value);
        }

        [Fact]
        public void GeneratePayEvntEmpPayloadDb_ThrowsWhenAPresentBlockLacksAnAmount()
        {
            var employee = Employee();
            // Setting only the voluntary agreement gross payment makes that block present while
            // another amount it needs stays unset, so building the payload throws.
            employee.PayeeVoluntaryAgreementGrossPayment = 100;

            Assert.Throws<InvalidOperationException>(() => PayEvnt0002Controller.GeneratePayEvntEmpPayloadDb(employee,
                new List<PayEvnt0002EmpEtpView>(), new List<PayEvnt0002EmpAllowanceItemView>(), new List<PayEvnt0002EmpDeductionItemView>()));
        }

        [Fact]
        public void AuditFieldMapping_MapsChangedColumnsToDistinctCamelCaseNames()
        {
            // Six changed columns as table and column pairs: a known column, a uc column, the same
            // iCostAccountID column on two tables, an unknown column and an unknown table.
            var changed = AuditFieldMapping.MapAndFilterFieldsChanged(new[]
            {
                new KeyValuePair<string, string>("_iptblEmployee", "cSurname"),
                new KeyValuePair<string, string>("_iptblEmployee", "ucEEShirtSize"),
                new KeyValuePair<string, string>("_iptblEmployeeAddsDeds", "iCostAccountID"),
                new KeyValuePair<string, string>("_iptblEmployeeSuperContributions", "iCostAccountID"),
                new KeyValuePair<string, string>("_iptblEmployee", "cNotAColumn"),
                new KeyValuePair<string, string>("_iptblUnknown", "cSurname"),
            });

            // Array equality checks order too: cSurname becomes surname, ucEEShirtSize keeps its
            // name, both iCostAccountID columns give costAccount once, and the unknown column and
            // table are dropped.
            Assert.Equal(new[] { "surname", "ucEEShirtSize", "costAccount" }, changed);
            // ucEEShirtSize passes through on _iptblEmployee but has no name on the bank table.
            Assert.False(AuditFieldMapping.TryGetPropertyName("_iptblEmployeeBank", "ucEEShirtSize", out _));
            // The table of a child list gives its collection name; the employee table itself gives
            // null.
            Assert.Equal("employeeBanks", AuditFieldMapping.GetCollectionName("_iptblEmployeeBank"));
            Assert.Null(AuditFieldMapping.GetCollectionName("_iptblEmployee"));
        }

        [Fact]
        public void AuditValueResolver_ResolvesCodesAndLooksUpEachTableOnce()
        {
            var queries = new List<string>();
            // The lookup stands in for the database: it records each table with the sorted ids
            // asked for, and knows labels only for 3 and 7, mapping any other id to null.
            var resolver = new AuditValueResolver((table, pk, label, ids) =>
            {
                queries.Add(table + ":" + string.Join(",", ids.OrderBy(i => i)));
                return ids.ToDictionary(i => i.ToString(), i => i == 3 ? "NSW" : i == 7 ? "VIC" : null);
            });

            // Two state id columns, one with a padded " 05", and a surname column that needs no
            // lookup.
            resolver.Prepare(new[]
            {
                new AuditValueResolver.AuditValueEntry("_iptblEmployee", "iStateID", "3", " 05"),
                new AuditValueResolver.AuditValueEntry("_iptblEmployee", "iPostalStateID", "5", "7"),
                new AuditValueResolver.AuditValueEntry("_iptblEmployee", "cSurname", "Smith", "Smyth"),
            });

            // One lookup covers both state columns: both read _btblState, " 05" is parsed to 5 and
            // the repeated 5 is merged, giving 3,5,7; the surname column asks for nothing.
            Assert.Equal(new[] { "_btblState:3,5,7" }, queries);
            // "03" parses to the same id 3 that was looked up, so it resolves.
            Assert.Equal("NSW", resolver.Resolve("_iptblEmployee", "iStateID", "03"));
            Assert.Equal("VIC", resolver.Resolve("_iptblEmployee", "iPostalStateID", "7"));
            // Id 5 was looked up but has no label, so its raw value comes back.
            Assert.Equal("5", resolver.Resolve("_iptblEmployee", "iPostalStateID", "5"));
            // iAboriginalTorresStrait values resolve without a lookup: 5 has a name, while 9 does
            // not and is returned as given.
            Assert.Equal("Islander", resolver.Resolve("_iptblEmployee", "iAboriginalTorresStrait", "5"));
            Assert.Equal("9", resolver.Resolve("_iptblEmployee", "iAboriginalTorresStrait", "9"));
            // iHecsSfssDebt turns a stored 2 into 1 without any lookup.
            Assert.Equal("1", resolver.Resolve("_iptblEmployee", "iHecsSfssDebt", "2"));
        }

        [Fact]
        public void Helper_ConvertsChangeTypesAndLeaveStatusesToTheStoredValues()
        {
            // Change type names map to stored numbers: Add is 0, Remove 2, NewStarter 3.
            Assert.Equal(0, Helper.ConvertChangeType("Add"));
            Assert.Equal(2, Helper.ConvertChangeType("Remove"));
            Assert.Equal(3, Helper.ConvertChangeType("NewStarter"));
            // "cancelled" in lower case still maps, to 4; "Rejected" gives -1.
            Assert.Equal(4, Helper.ConvertLeaveAppStatus("cancelled"));
            Assert.Equal(-1, Helper.ConvertLeaveAppStatus("Rejected"));
        }

        [Theory]
        [InlineData(WebApiViewModels.LanneLia.messageStatus.VALIDATION_FAILED_ALL, WebApiViewModels.Utils.SbrEnums.SbrHeaderStatus.Failure)]
        [InlineData(WebApiViewModels.LanneLia.messageStatus.VALIDATION_FAILED_BUSINESS, WebApiViewModels.Utils.SbrEnums.SbrHeaderStatus.Failure)]
        [InlineData(WebApiViewModels.LanneLia.messageStatus.VALIDATION_OK, WebApiViewModels.Utils.SbrEnums.SbrHeaderStatus.Lodged)]
        public void LanneLiaReplyStatus_MarksAFailedValidationAsAFailure(WebApiViewModels.LanneLia.messageStatus status, WebApiViewModels.Utils.SbrEnums.SbrHeaderStatus expected)
        {
            // The map is a private instance method, reached by reflection; an exception inside it
            // would come out wrapped in TargetInvocationException.
            var map = typeof(LanneLiaController).GetMethod("MapLanneLiaStatusToSageSbrHeaderStatus", BindingFlags.NonPublic | BindingFlags.Instance);
            // Both kinds of failed validation must map to Failure and VALIDATION_OK to Lodged; the
            // controller is built with a new ValbedorDbContext only to call the method on.
            Assert.Equal(expected, map.Invoke(new LanneLiaController(new DorriRex.ValbedorDbContext()), new object[] { status }));
        }

        [Fact]
        public void LeaveBalances_KeepEveryRowWhenOneLacksEntitlementOrProRataHours()
        {
            // A private static method, reached by reflection; its third argument is passed as null
            // here.
            var update = typeof(EmployeeManager).GetMethod("UpdateEmployeesLeaveBalances", BindingFlags.NonPublic | BindingFlags.Static);
            // Each row has only one of the two hour values: E001 only pro rata hours, E002 only
            // entitled hours, both at 7.5 hours a day.
            var rows = new List<EmployeeLeaveView>
            {
                new EmployeeLeaveView { EmpCode = "E001", LeaveType = "Annual", HoursPerDay = 7.5, PostProHours = 15 },
                new EmployeeLeaveView { EmpCode = "E002", LeaveType = "Annual", HoursPerDay = 7.5, PostEntHours = 15 },
            };

            // No unprocessed leave is passed in, so the balances come from these rows alone.
            var balances = (List<EmployeesLeaveBalanceView>)update.Invoke(null, new object[] { rows, new List<EmployeeManager.EmployeeUnprocessedLeaveView>(), null });

            // Both rows are kept, in order: 15 hours at 7.5 hours a day is 2 days, and the missing
            // value stays null rather than dropping the row.
            Assert.Equal(new double?[] { null, 2 }, balances.Select(b => b.DefPostEntDays));
            Assert.Equal(new double?[] { 2, null }, balances.Select(b => b.DefPostProDays));
        }
    }
}
