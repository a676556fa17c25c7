/*
 * Collects the filter and paging settings for employee queries and runs raw SQL with them through
 * one NHibernate session. The constructor fills defaults and derives the TOP clause from the page
 * size. When both a session and a table name are given, it also reads the user-field dictionary to
 * build UdfMetadataList and the StrUdf select expression. Two methods count employees, and one
 * collects the ids of employees changed since FromDate. GetEmpIdChangedSinceViewByPaging cuts such
 * an id array down to one page. The counting and id methods use the session given to the
 * constructor and throw without one.
 */
using NHibernate;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DorriRex.Utils
{
    /// <summary>
    /// One row of the _rtblUserDict table as read by GetUdfList; FieldType keeps the raw numeric
    /// type code.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class UdfFieldMetadata
    {
        public string FieldName { get; set; }
        public string FieldDescription { get; set; }
        public string PageName { get; set; }
        public int PageIndex { get; set; }
        public int FieldIndex { get; set; }
        public int FieldType { get; set; }
        /// <summary>
        /// Codes outside 0 to 5 fall back to "String", so a type of 9 reads the same as 0.
        /// </summary>
        public string FieldTypeName
        {
            get {
                switch (this.FieldType)
                {
                    case 0: return "String";
                    case 1: return "Integer";
                    case 2: return "Double";
                    case 3: return "Date";
                    case 4: return "Boolean";
                    case 5: return "Lookup";
                   default: return "String";
                }
            }
        }
    }

    [ExcludeFromCodeCoverage]
    public class GetEmpViewParam
    {
        public string EmpCode { get; set; }
        /// <summary>
        /// 1, the default, lets terminated employees through the SQL filters, subject to their date
        /// checks; any other value keeps only rows with bTerminated = 0.
        /// </summary>
        public int IncludeTerminated { get; set; }

        /// <summary>
        /// Only the two count queries use it: 1 keeps rows with bIsAnnualisedSalary = 1, while 0,
        /// the default, keeps all rows.
        /// </summary>
        public int OnlyAnnualisedSalary { get; set; }

        /// <summary>
        /// Set once in the constructor; it is the termination-date cut-off for the changed-employee
        /// queries and defaults to 1900/01/01.
        /// </summary>
        public DateTime TerminatedSince { get; }
        /// <summary>
        /// Defaults to 1900/01/01. The changed-employee queries keep audit entries updated after
        /// it, while GetTotalRecEmpView uses it instead as the earliest termination date for
        /// terminated rows.
        /// </summary>
        public DateTime FromDate { get; set; }
        /// <summary>
        /// Page counts from 1. With PageSize 0, the default, no TOP is emitted and the paging
        /// filter keeps every row.
        /// </summary>
        public int Page { get; set; }
        public int PageSize { get; set; }
        public string Top { get; set; }
        /// <summary>
        /// Null when the dictionary query failed, empty when no session or table name was given,
        /// and the literal '' when the table has no user fields.
        /// </summary>
        public string StrUdf { get; set; }
        /// <summary>
        /// Replaced on each GetUdfList call, and sorted by PageIndex then FieldIndex only when that
        /// call succeeds.
        /// </summary>
        public List<UdfFieldMetadata> UdfMetadataList { get; set; }

        /// <summary>
        /// Shared by all query methods and set only by the constructor.
        /// </summary>
        private ISession _session { get; set; }
        private string _tblName { get; set; }

        /// <summary>
        /// Assignment order matters: TerminatedSince reads IncludeTerminated, Top reads PageSize,
        /// and StrUdf needs the session and table name, so each is set after what it reads. With
        /// both a session and a table name, the constructor itself runs a database query.
        /// </summary>
        public GetEmpViewParam(ISession session = null,
             string tblName = null,
             string empCode = null,
             int? includeTerminated = null,
             DateTime? fromDate = null,
             int? page = null,
             int? pageSize = null,
             DateTime? terminatedSince = null,
             int? onlyAnnualisedSalary = null)
        {
            EmpCode = empCode ?? string.Empty;
            IncludeTerminated = includeTerminated ?? 1;
            OnlyAnnualisedSalary = onlyAnnualisedSalary ?? 0;
            // A given terminatedSince is kept only when IncludeTerminated is 1; otherwise the
            // 1900/01/01 default wins.
            TerminatedSince = this.IncludeTerminated == 1 ? 
                (terminatedSince ?? DateTime.Parse("1900/01/01")) :
                DateTime.Parse("1900/01/01");
            FromDate = fromDate ?? DateTime.Parse("1900/01/01");
            Page = page ?? 1;
            PageSize = pageSize ?? 0;
            _session = session;
            _tblName = tblName;
            Top = GetTopValue(PageSize);
            StrUdf = GetUdfList(_session, _tblName);
        }

        /// <summary>
        /// Positive sizes give "TOP(n) " with a trailing space so the text can sit between SELECT
        /// and the column list; for example, 25 gives "TOP(25) ". Zero or a negative size gives an
        /// empty string.
        /// </summary>
        public string GetTopValue(int pageSize)
        {
            string strTop = string.Empty;
            if(pageSize > 0)
            {
                strTop = "TOP("+ pageSize.ToString()+ ") ";
            }
            else
            {
                strTop = "";
            }
            return strTop;
        }


        /// <summary>
        /// Reads the user fields of tblName and returns a SQL string expression that joins them as
        /// name=value pairs separated by ';'. Two fields, ucName (type 0) and ucFlag (type 4), give
        /// 'ucName="' + ISNULL(cast(ucName as varchar(250)), '') + '"' +';ucFlag=' + ISNULL((case
        /// when ucFlag = 0 then 'False' when ucFlag is not null then 'True' end), ''). A row
        /// holding Bob and 1 turns that into ucName="Bob";ucFlag=True.
        /// </summary>
        public string GetUdfList(ISession session, string tblName)
        {
            string strCols = string.Empty;
            string strUdf = string.Empty;

            // Add List to store udf metadata containing info on data type  
            UdfMetadataList = new List<UdfFieldMetadata>();

            // Columns are read back by position: 0 name, 1 type, 2 description, 3 page name, 4
            // page index, 5 field index. Reordering them here breaks the loop below.
            var sql = "SELECT cFieldName, iFieldType, cFieldDescription, cPageName, iPageIndex, iFieldIndex FROM _rtblUserDict WHERE cTableName = :tblName";

            // These early returns give an empty string rather than '', and leave UdfMetadataList
            // empty.
            if (session == null) return strCols;
            if (tblName == null) return strCols;
            try
            {

                // Query additional info to extract metadata
                var lUdf = session.CreateSQLQuery(sql).SetString("tblName", tblName).List();

                foreach (object dbUdf in lUdf)
                {
                    //get the udf type
                    object objFieldType = ((object[])dbUdf)[1];
                    //get the udf field
                    object objUdfField = ((object[])dbUdf)[0];
                    // The type code must fit in a 16-bit integer; otherwise the conversion throws
                    // and control passes to the catch below.
                    int iFieldType = System.Convert.ToInt16(objFieldType);

                    UdfFieldMetadata udfMetadata = new UdfFieldMetadata()
                    {
                        FieldName = objUdfField?.ToString() ?? string.Empty,
                        FieldType = iFieldType,
                        FieldDescription = ((object[])dbUdf)[2]?.ToString() ?? string.Empty,
                        PageName = ((object[])dbUdf)[3]?.ToString() ?? string.Empty,
                        PageIndex = Convert.ToInt32(((object[])dbUdf)[4] ?? 0),
                        FieldIndex = Convert.ToInt32(((object[])dbUdf)[5] ?? 0)
                    };
                    // store metadata
                    UdfMetadataList.Add(udfMetadata);

                    var strCol = objUdfField?.ToString() ?? string.Empty;
                    
                    // String and lookup values are cast to varchar(250) and wrapped in double
                    // quotes, booleans become True or False, and dates use style 111 (yyyy/mm/dd).
                    // Any other type, the numeric codes included, is cast to varchar without
                    // quotes. A null value gives empty text in every case.
                    if (iFieldType == 0)//String type
                    {
                        strUdf = strCol + "=\"' + ISNULL(cast(" + (strCol).Replace("\"", "\"\"") + " as varchar(250)), '') + '\"'";
                    }
                    else if (iFieldType == 4)//Boolean type
                    {
                        strUdf = strCol + "=' + ISNULL((case when " + strCol + " = 0 then 'False' when " + strCol + " is not null then 'True' end), '')";
                    }
                    else if (iFieldType == 3)//Date type
                    {
                        strUdf = strCol + "=' + ISNULL(convert(varchar," + strCol + " ,111), '')";
                    }
                    else if (iFieldType == 5)//Lookup type
                                    {
                                        strUdf = strCol + "=\"' + ISNULL(cast(" + (strCol).Replace("\"", "\"\"") + " as varchar(250)), '') + '\"'";
                    }
                    else
                    {
                        strUdf = strCol + "=' + ISNULL(cast(" + strCol + " as varchar), '') ";
                    }

                    // The first fragment opens the leading quote, and later ones are joined with
                    // +';' so the separator lands inside the resulting text.
                    if (strCols == string.Empty) strCols = "'" + strUdf;
                    else strCols = strCols + " +';" + strUdf;
                }

                // With no user fields the expression becomes an empty SQL literal, so it can still
                // be placed in a select list.
                if (strCols == string.Empty)
                {
                    strCols = "''";
                }

                //sort udf metadata list and store into parent store
                UdfMetadataList = UdfMetadataList.OrderBy(m => m.PageIndex).ThenBy(m => m.FieldIndex).ToList();
                return strCols;
            }
            catch (Exception e)
            {
                // Any error is written to the console and null is returned, so StrUdf becomes
                // null.
                Console.Write(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Counts employees matching EmpCode (empty matches all) and the annualised filter. Active
        /// employees always count; terminated ones count only when IncludeTerminated is 1 and their
        /// termination date is on or after FromDate.
        /// </summary>
        public int GetTotalRecEmpView()
        {
            // @emp is varchar(8), so SQL Server cuts a longer EmpCode to eight characters when the
            // variable is set.
            var query = " declare @emp varchar(8); set @emp = :pEmpCode;" +
                "declare @term char; set @term = :pIncludeTerminated;" +
                "declare @from varchar(12); set @from = :pFromDate;" +
                "declare @onlyAnnualisedSalary char; set @onlyAnnualisedSalary = :pOnlyAnnualisedSalary;" +
                " select count(*) as [count] from _iptblEmployee E " +
                " where (E.cEmpCode = @emp or  @emp  = '') " +
                " and ((@term = 1 and E.dTerminationDate >= @from) or E.bTerminated = 0) " +
                " and ((@onlyAnnualisedSalary = 1 and E.bIsAnnualisedSalary = 1) or @onlyAnnualisedSalary = 0) ";
            
            try
            {
                var lresult = _session.CreateSQLQuery(query)
                    .SetParameter<string>("pEmpCode", EmpCode)
                    .SetParameter<int>("pIncludeTerminated", IncludeTerminated)
                    .SetParameter<DateTime>("pFromDate", FromDate)
                    .SetParameter<int>("pOnlyAnnualisedSalary", OnlyAnnualisedSalary)
                    .List<int>();

                // count(*) returns a single row; the fallback to 0 only guards the indexing.
                var result = lresult.Count > 0 ? lresult[0] : 0;
                return result;
            }
            catch(Exception e)
            {
                // Logs to the console and rethrows, so callers still see the failure; the other
                // public query methods do the same.
                Console.Write(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Counts employees with at least one audit entry on _iptblEmployee updated after FromDate,
        /// then applies the terminated, annualised and TerminatedSince filters. Unlike
        /// GetTotalRecEmpView, no termination date after FromDate is needed; the TerminatedSince
        /// clause instead keeps rows with no termination date or one on or after it.
        /// </summary>
        public int GetTotalRecEmpChangedView()
        {
            // cTableID is cast to int to match idEmployee, so for these audit rows it must hold
            // numeric text or the query fails.
            var query = " declare @emp varchar(8); set @emp = :pEmpCode;" +
                "declare @term char; set @term = :pIncludeTerminated;" +
                "declare @terminatedSinceDate varchar(30); set @terminatedSinceDate = :pTerminatedSinceDate;" +
                "declare @from varchar(12); set @from = :pFromDate;" +
                "declare @onlyAnnualisedSalary char; set @onlyAnnualisedSalary = :pOnlyAnnualisedSalary;" +
                " select count(*) as [count] from _iptblEmployee E " +
                " where ((E.idEmployee in (select distinct cast(cTableID as int) as idEmployee from _etblAudit A " +
                "    where  (cTableName = '_iptblEmployee' and (A.dUpdateDate >  @from or @from = '1900/Jan/01')))) " +
                " and (@term = 1 or E.bTerminated = 0)) and ((@onlyAnnualisedSalary = 1 and E.bIsAnnualisedSalary = 1) or @onlyAnnualisedSalary = 0) " +
                " AND (@terminatedSinceDate = '1900/Jan/01' OR E.dTerminationDate IS NULL OR E.dTerminationDate >= @terminatedSinceDate)";

            try
            {
                var lresult = _session.CreateSQLQuery(query)
                    .SetParameter<string>("pEmpCode", EmpCode)
                    .SetParameter<int>("pIncludeTerminated", IncludeTerminated)
                    .SetParameter<DateTime>("pTerminatedSinceDate", TerminatedSince)
                    .SetParameter<DateTime>("pFromDate", FromDate)
                    .SetParameter<int>("pOnlyAnnualisedSalary", OnlyAnnualisedSalary)
                    .List<int>();

                var result = lresult.Count > 0 ? lresult[0] : 0;
                return result;
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                throw;
            }
        }
        

        /// <summary>
        /// Returns the ascending, duplicate-free ids of employees changed after FromDate, filtered
        /// by IncludeTerminated and TerminatedSince; the result is meant to feed
        /// GetEmpIdChangedSinceViewByPaging.
        /// </summary>
        public int[] GetTotalEmployeeIdsChangedSinceView()
        {
            string strSql;
            // When the from date lies 20 or more years back, only the audit entries of the employee table are used;
            // otherwise changes to super funds and employee leave are taken into account as well.
            var currentDate = DateTime.UtcNow;
            currentDate = currentDate.Date;
            // Only the years are compared, so month and day play no part; with the default
            // FromDate of 1900/01/01 this branch is always taken.
            if (currentDate.Year - FromDate.Year >= 20)
            {
                // Any audited change to the employee table counts here, whatever field changed.
                strSql = "declare @term char;" +
                        "    set @term = :pIncludeTerminated;" +
                        "    declare @terminatedSinceDate varchar(30);" +
                        "    set @terminatedSinceDate = :pTerminatedSinceDate;" +
                        "    declare @from varchar(12);" +
                        "    set @from = :pFromDate;" +
                        "            " +
                        "    declare @TempEmpId TABLE " +
                        "    ( " +
                        "        EmpId int not null" +
                        "    )" +
                        "" +
                        "    insert into @TempEmpId (EmpId)" +
                        "    select distinct cast(cTableID as int) from _etblAudit where (dUpdateDate > @from or @from = '1900/Jan/01') and cTableName in ('_iptblEmployee')" +
                        "" +
                        "    select idEmployee from _iptblEmployee E" +
                        "    join @TempEmpId T on T.EmpId = E.idEmployee" +
                        "    where (@term = 1 or E.bTerminated = 0)" +
                        "    and (E.bTerminated = 0 or @terminatedSinceDate = '1900/Jan/01' or E.dTerminationDate IS NULL or E.dTerminationDate >= @terminatedSinceDate)" +
                        "    order by idEmployee";
            }
            else
            {
                // Audit rows are limited to the listed fields of the employee, super fund and
                // leave tables. Super fund and leave rows map to their employee through
                // iEmployeeID, and only when that id is above 0. The same employee can be inserted
                // once per table, so the final group by removes the repeats.
                strSql = "declare @term char;" +
                            "        set @term = :pIncludeTerminated;" +
                            "        declare @terminatedSinceDate varchar(30);" +
                            "        set @terminatedSinceDate = :pTerminatedSinceDate;" +
                            "        declare @from varchar(12);" +
                            "        set @from = :pFromDate;" +
                            "" +
                            "        declare @TempAudit TABLE " +
                            "        ( " +
                            "            cTableID int," +
                            "            cTableName varchar(50)" +
                            "        ) " +
                            "" +
                            "        declare @TempEmpId TABLE " +
                            "        ( " +
                            "            EmpId int not null" +
                            "        )" +
                            "" +
                            "        insert into @TempAudit (cTableID, cTableName)" +
                            "        select  cast(cTableID as int), cTableName " +
                            "	        from _etblAudit where (dUpdateDate > @from or @from = '1900/Jan/01') " +
                            "	        and cTableName in ('_iptblEmployee', '_iptblEmployeeSuperFunds', '_iptblEmployeeLeave')" +
                            "	        and (cFieldName in (" +
                            "'cEmpCode'," +
                            "'dHiredDate'," +
                            "'dTerminationDate'," +
                            "'iEmploymentTypeID'," +
                            "'iJobClassificationID'," +
                            "'iDefaultCostAccount'," +
                            "'iLocationID'," +
                            "'iPayPointID'," +
                            "'iPayClassID'," +
                            "'bAusResident'," +
                            "'bWorkingHolidayMaker'," +
                            "'iHecsSfssDebt'," +
                            "'iNumberChildren'," +
                            "'fNormalHours'," +
                            "'fYearlySalary'," +
                            "'fNormalRate'," +
                            "'cTFN'," +
                            "'iFundID'," +
                            "'cMembershipNumber'," +
                            "'dDateJoined'," +
                            "" +
                            "'iLeaveType'," +
                            "'fTakenHours'," +
                            "'fPre78EntHours'," +
                            "'dPostProDate'," +
                            "'iChangeAgentID'," +
                            "'bFirstEntPeriod'," +
                            "'dCurrentAccrualDate'," +
                            "'fPreEntHours'," +
                            "'dTakenDate'," +
                            "'iNonEntMonths'," +
                            "'fPostProHours'," +
                            "'idEmployeeLeave'," +
                            "'fLeaveShifts'," +
                            "'iCostAccountID'," +
                            "'fYearToDateLoading'," +
                            "'iLeaveLoadingClassID'," +
                            "'bSuspendEnt'," +
                            "'fPostEntHours'," +
                            "'dPostEntDate'," +
                            "'bNonEntMet'," +
                            "'iEmployeeID'," +
                            "'dSuspendTo'," +
                            "'iLeaveClassID'," +
                            "'dSuspendFrom'," +
                            "'fCurrentAccrualHours'," +
                            "'bGrant'" +
                            "                        )" +
                            "			                        )" +
                            "			                        group by cTableID, cTableName" +
                            "" +
                            "" +
                            "                        insert into @TempEmpId (EmpId)" +
                            "                        select E.idEmployee from @TempAudit T1" +
                            "                        join _iptblEmployee E on E.idEmployee = T1.cTableID " +
                            " and T1.cTableName = '_iptblEmployee'" +
                            "                        group by E.idEmployee" +
                            "" +
                            "                        insert into @TempEmpId (EmpId)" +
                            "                        select SF.iEmployeeID from @TempAudit T1" +
                            "                        join _iptblEmployeeSuperFunds SF on SF.idEmployeeSuperFund = T1.cTableID " +
                            "and T1.cTableName = '_iptblEmployeeSuperFunds' and  SF.iEmployeeID > 0" +
                            "                        group by SF.iEmployeeID " +
                            "" +
                            "                        insert into @TempEmpId (EmpId)" +
                            "                        select EL.iEmployeeID from @TempAudit T1" +
                            "                        join _iptblEmployeeLeave EL on EL.idEmployeeLeave = T1.cTableID " +
                            "and T1.cTableName = '_iptblEmployeeLeave' and EL.iEmployeeID > 0" +
                            "                        group by EL.iEmployeeID " +
                            "" +
                            "                        select EmpId from @TempEmpId T" +
                            "                        join _iptblEmployee E on E.idEmployee = T.EmpId" +
                            "	                        and (@term = 1 or bTerminated = 0)" +
                            "                        and (bTerminated = 0 or @terminatedSinceDate = '1900/Jan/01' or dTerminationDate IS NULL or dTerminationDate >= @terminatedSinceDate)" +
                            " " +
                            "                        group by EmpId order by EmpId";
            }
            try
            {
               var lIds = _session.CreateSQLQuery(strSql)
                    .SetParameter<int>("pIncludeTerminated", IncludeTerminated)
                    .SetParameter<DateTime>("pTerminatedSinceDate", TerminatedSince)
                    .SetParameter<DateTime>("pFromDate", FromDate)
                    .List<int>();

                // An empty result becomes an empty array, never null.
                var result = lIds.Count > 0 ? lIds.ToArray() : new int[] { };
                return result;
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Reads a table's creation time from sys.tables. Returns null when no table has that name
        /// or the query fails for any reason, including several schemas holding a table of that
        /// name, since UniqueResult then throws.
        /// </summary>
        private DateTime? GetTableCreateDate(string tableName)
        {
            try
            {
                var strSql = "select create_date AS CreateDate from sys.tables where name = :tableName";
                var dtResult = _session.CreateSQLQuery(strSql).SetString("tableName", tableName).UniqueResult();
                var result = dtResult != null ? (DateTime?)dtResult : null;
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns one page of the given ids in ascending order. Page 2 with PageSize 50 keeps row
        /// numbers above 50, and "TOP(50) " cuts them to rows 51 to 100; PageSize 0 returns every
        /// id. The inner TOP 100000 caps how many ids are numbered.
        /// </summary>
        public IEnumerable<int> GetEmpIdChangedSinceViewByPaging(int[] totalEmpIds)
        {
            string strIds = string.Join(",", totalEmpIds);

            // An empty array would leave the IN list empty, which SQL Server rejects, so '' is put
            // in its place.
            if (totalEmpIds.Length < 1) strIds = "''";

            var strSql = "declare @page int;" +
                "set @page = :pPage;" +
                "declare @pageSize int;" +
                "set @pageSize = :pPageSize;" +
                "" +
                "SELECT @Top * FROM (" +
                "    SELECT *, row_number() OVER (ORDER BY [EmpView].[idEmployee] ASC) " +
                "    AS [row_number] FROM (" +
                "        select Top 100000 idEmployee from _iptblEmployee" +
                "    where idEmployee in (@pIds)" +
                "    )  AS [EmpView])  AS [EmpView] " +
                "where [EmpView].[row_number] > cast(((@page-1) * @pageSize) as varchar(9)) or cast(@pageSize as varchar(9)) = 0" +
                " order by [EmpView].idEmployee";

            
            try
            {
                // replace @pIds with the actual ids instead of passing each one as a parameter
                strSql = strSql.Replace("@Top", this.Top).Replace("@pIds", strIds);
                // SELECT * returns idEmployee and row_number, so each row is an object array with
                // the id at index 0.
                var results = _session.CreateSQLQuery(strSql)
                    .SetParameter<int>("pPage", Page)
                    .SetParameter<int>("pPageSize", PageSize)
                    .List()
                    .Cast<object[]>()
                    .Select(item => (int)item[0])
                    .ToList();
                return results;
            }
            catch(Exception e)
            {
                Console.Write(e.Message);
                throw;
            }
        }
        
    }
}
