/*
 * Builds one flat list of code/description pairs for many pick lists from a single native SQL
 * UNION. The UNION draws on lookup tables, rate and tax views, employee job titles and the
 * Department and Location trees, and tags each row with its list name in a Type column.
 * GetLookupsList and LookupListExists both go through GetLookupList, which turns the raw rows into
 * LookupView objects. LookupListExists then checks that the result holds core personal-detail
 * lists. GetIdByCode passes a location code to a helper on the same injected NHibernate session,
 * which all methods share, so every query runs in whatever transaction that session carries.
 */
using System.Linq;
using System.Collections.Generic;

using NHibernate;
using WebApiViewModels.ViewModels;
using EvlaVo.Utils;

namespace EvlaVo.Managers
{
    public class WeLookUpsManager
    {
        /// <summary>
        /// Injected session used for every query; this class neither opens nor disposes it.
        /// </summary>
        private readonly ISession _session;

        public WeLookUpsManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Gives the same result as GetLookupList, including null when the query returns no rows.
        /// </summary>
        public List<LookupView> GetLookupsList()
        {
            return GetLookupList();
        }

        public List<LookupView> GetLookupList()
        {
            // UNION without ALL drops duplicate Type/Code/Description triples. Several sources
            // feed two Type tags each (PayPeriod, SuperFund, allowances, awards, tax tables, pay
            // rates), so their rows appear under both names. Job titles skip null and
            // blank-after-trim values. Department and Location build root-first paths by
            // left-joining up to five parents and prefixing each present ancestor name with a
            // separator. For example, leaf Sales under East with no further parent gives East,
            // separator, Sales. Ancestors beyond six levels are left out. Only Department leaves
            // (Ids that are no row's ParentId) are listed, but every Location row is.
            string sql = @"  SELECT DISTINCT 'Bank' AS [Type], Name  AS [Code], Name AS [Description] FROM Bank 
                UNION 
                SELECT DISTINCT 'PayPeriod' , Description, Description FROM PayPeriod 
                UNION 
                SELECT DISTINCT 'PayFrequency' , Description, Description FROM PayPeriod 
                UNION 
                SELECT DISTINCT 'Super', FundName, FundName FROM SuperFund 
                UNION 
                SELECT DISTINCT 'SuperFund', FundName, FundName FROM SuperFund 
                UNION 
                SELECT DISTINCT 'Allowance', AllowanceKey, Description FROM Todays_Allowances 
                UNION 
                SELECT DISTINCT 'AddsDeds', AllowanceKey, Description FROM Todays_Allowances 
                UNION 
                SELECT DISTINCT 'Award', AwardKey, Description FROM Todays_Awards 
                UNION 
                SELECT DISTINCT 'Awards', AwardKey, Description FROM Todays_Awards 
                UNION 
                SELECT DISTINCT 'Tax', TaxKey, Description FROM Todays_TaxTables 
                UNION 
                SELECT DISTINCT 'TaxScales', TaxKey, Description FROM Todays_TaxTables 
                UNION 
                SELECT DISTINCT 'PayRate', PayRateKey, Description FROM Todays_Payrates 
                UNION 
                SELECT DISTINCT 'Rate', PayRateKey, Description FROM Todays_Payrates 
                UNION 
                SELECT DISTINCT 'LeaveReason', Type, ShortDesc FROM LeaveType 
                UNION 
                SELECT DISTINCT 'Gender' As Type, Code, Description FROM LookupGender 
                UNION 
                SELECT DISTINCT 'Title' As Type, Code, Description FROM LookupTitle 
                UNION 
                SELECT DISTINCT 'State' As Type, Code, Description FROM LookupState 
                UNION 
                SELECT DISTINCT 'MaritalStatus' As Type, Code, Description FROM LookupMaritalStatus 
                UNION 
                SELECT DISTINCT 'EmploymentType' As Type, Code, Description FROM LookupEmploymentType 
                UNION 
                SELECT DISTINCT 'Country' As Type, Code, Description FROM LookupCountry 
                UNION 
                SELECT DISTINCT 'JobClassification' As Type, JobTitle as Code, JobTitle as Description FROM Employee where jobTitle Is Not null AND TRIM(JobTitle) <> '' 
                UNION 
                SELECT 'Department', 
	                IIF(D6.Name is null, '', D6.Name + '\\') + IIF(D5.Name is null, '', D5.Name + '\\') + 
	                IIF(D4.Name is null, '', D4.Name + '\\') + IIF(D3.Name is null, '', D3.Name + '\\') + 
	                IIF(D2.Name is null, '', D2.Name + '\\') + IIF(D1.Name is null, '', D1.Name) as [Code], [Code] AS [Description] 
                FROM 
                ( 
                ( 
                ( 
                ( 
                ( 
	                Department AS D1 
                ) 
	                LEFT JOIN Department AS D2 on D2.Id = D1.ParentId 
                ) 
	                LEFT JOIN Department AS D3 on D3.Id = D2.ParentId 
                ) 
	                LEFT JOIN Department AS D4 on D4.Id = D3.ParentId 
                ) 
	                LEFT JOIN Department AS D5 on D5.Id = D4.ParentId 
                ) 
	                LEFT JOIN Department AS D6 on D6.Id = D5.ParentId  
                where not D1.Id in (select ParentId from Department) 
                UNION 
                SELECT 'Location', 
	                IIF(D6.Name is null, '', D6.Name + '\\') + IIF(D5.Name is null, '', D5.Name + '\\') + 
	                IIF(D4.Name is null, '', D4.Name + '\\') + IIF(D3.Name is null, '', D3.Name + '\\') + 
	                IIF(D2.Name is null, '', D2.Name + '\\') + IIF(D1.Name is null, '', D1.Name) as [Code], [Code] AS 
                [Description] 
                FROM 
                ( 
                ( 
                ( 
                ( 
                ( 
	                Location AS D1 
                ) 
	                LEFT JOIN Location AS D2 on D2.Id = D1.ParentId 
                ) 
	                LEFT JOIN Location AS D3 on D3.Id = D2.ParentId 
                ) 
	                LEFT JOIN Location AS D4 on D4.Id = D3.ParentId 
                ) 
	                LEFT JOIN Location AS D5 on D5.Id = D4.ParentId 
                ) 
	                LEFT JOIN Location AS D6 on D6.Id = D5.ParentId ";

            // This is an untyped native query, so each element is an object[] whose three cells
            // follow the select order Type, Code, Description.
            var results = _session.CreateSQLQuery(sql).List();
            // An empty result gives null rather than an empty list, so callers must check for
            // null.
            if (results.Count <= 0)
            {
                return null;
            }
            var result = new List<LookupView>();
            foreach (var row in results)
            {
                var model = new LookupView();


                // Cells are cast straight to string; a null cell leaves the property at its
                // default instead of failing.
                var item = ((object[])row)[0];
                if (item != null)
                {
                    model.Type = (string)item;
                }

                item = ((object[])row)[1];

                if (item != null)
                {
                    model.Code = (string)item;
                }

                item = ((object[])row)[2];

                if (item != null)
                {
                    model.Description = (string)item;
                }


                // No selected column carries an active flag, so every row is reported as active.
                model.Active = true;

                result.Add(model);

            }




            return result;

        }

        public long GetIdByCode(string location)
        {
            new WebApiViewModels.FenteVikViewModels.WeChangeEmployeeStatusUpdateView();

            // The lookup by code is done entirely by the helper, given this session and the input
            // unchanged.
            return EvlaVo.Utils.WeHelper.GetLocationIdByCode(_session, location);
        }

        /// <summary>
        /// True only when the lookup query returns at least one row of any of the seven listed core
        /// types; a null result or none of those types gives false.
        /// </summary>
        public bool LookupListExists()
        {
            var lookupList = GetLookupList();
            return lookupList != null && lookupList.Any(l => l.Type == "Gender" || l.Type == "Title" || l.Type == "State" || l.Type == "MaritalStatus" || l.Type == "LeaveReason" || l.Type == "EmploymentType" || l.Type == "Country");
        }


    }


}
