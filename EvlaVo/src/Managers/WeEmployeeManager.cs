/*
 * Reads employee records with raw SQL on an NHibernate session and maps the rows onto view
 * classes. The single-record lookups run one query keyed by employee number. The paged list
 * methods work in two steps. GetEmpIdList first returns the matching employee Ids in ascending
 * order. The caller slices one page of Ids out of that array, and a second query fetches rows for
 * just those Ids through an IN list. The total Id count, not the number of rows fetched, is
 * reported as the paging total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using WebApiViewModels.FenteVikPayrollViewModels;
using WebUtils.Utils;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Keeps no state besides the session. None of its methods opens, commits or closes that
    /// session, so its lifetime and any transaction belong to whoever constructs this class.
    /// </summary>
    public class WeEmployeeManager
    {
        /// <summary>
        /// Every query in the class runs on this session. Being readonly, it is set once in the
        /// constructor and never reassigned.
        /// </summary>
        private readonly ISession _session;

        /// <summary>
        /// Stores the session as given. A null session is not rejected here; it fails at the first
        /// query with a NullReferenceException.
        /// </summary>
        public WeEmployeeManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns one employee with the full detail column set, or null when nothing matches. The
        /// SQL is a paging query run with fixed arguments. pTerm is 1 and pFromDate is the fixed
        /// early date, so both employees with no TerminateDate and those terminated on or after
        /// that date qualify. The window is page 1 with 100 rows per page.
        /// </summary>
        public WeEmployeeDetailView GetEmployeeDetail(string empNo)
        {
            // A null number is folded into the empty string because the SQL reads an empty :pEmpNo
            // as no number filter, through its :pEmpNo = '' test. With that, null and empty both
            // let every qualifying employee into the window rather than matching none.
            if (string.IsNullOrEmpty(empNo))
            {
                empNo = "";
            }

            // RowNum is a correlated count. For each employee E, it counts the employees that pass
            // the same number and termination filter and whose Id is no greater than E.Id,
            // numbering the filtered rows in Id order. For example, filtered Ids 4, 9 and 15 get
            // RowNum 1, 2 and 3. The outer WHERE keeps RowNum above (page-1)*pageSize and at most
            // page*pageSize, so page 1 of 100 keeps RowNum 1 to 100. The inner ORDER BY EmployeeNo
            // does not change these numbers.
            var results = _session.CreateSQLQuery(@"SELECT  * FROM (                                                        
            SELECT (SELECT COUNT(*) FROM Employee emp WHERE E.Id>=emp.Id            
                and (emp.EmployeeNo = :pEmpNo OR :pEmpNo = '')  
                AND ((:pTerm = 1 AND emp.TerminateDate >= :pFromDate) OR emp.TerminateDate IS NULL)             
                ) AS RowNum,           
               E.Id,                                                                
               E.EmployeeNo,                                                        
               E.LastName,           
               E.FirstName,          
               E.SecondName,         
               E.Title,              
               E.JobTitle,           
               E.KnownAs,           
               E.HomeAddress,        
               E.HomeCity,           
               E.HomeState,          
               E.HomePostcode,       
               E.HomeCountry,        

               E.PostalAddress,      
               E.PostalCity,         
               E.PostalState,        
               E.PostalPostcode,    
               E.PostalCountry,	 

               E.Birthday,          
                E.Gender,           
                E.MaritalStatus,    

                L.Name AS [Location],   
                P.Description AS [PayPeriod],   
                IIF (E.EmploymentCategory = 0, 'FullTime', IIF(E.EmploymentCategory = 1, 'PartTime', IIF (E.EmploymentCategory = 2, 'Casual'))) AS [EmploymentCategory],    
                E.EmploymentDate,       
               E.AwardDate,             
               E.TerminateDate,         
               E.TerminateReason,       
               E.AwardKey, 	         
               E.Salaried,              
               E.TaxKey,                
               E.SecondaryTaxKey,       
               E.TertiaryTaxKey,        
               E.ForthTaxKey,           
               E.FifthTaxKey,           
               E.TaxAdjustment,         
               E.TaxFileNo,             
               E.CanProvideTFNToSuperFund,      
               E.NonAustralianResident,         
               E.TimeCardNo,                    
               E.GLCode,                        
               E.SecurityPassNo,                
               E.UserPassword,                  
               tt.IncludesTaxFreeThreshold,
               tt.IncludesHELPDebt,
               tt.IncludesSFSSDebt,
               e.ClaimsFamilyTaxBenefit,
tt.FlatRateThreshold,
E.TFNDeclarationDate,
               E.Notes,                         
               E.NormalDayHours,                
               E.NormalDayHoursUseAward,        
               E.StandardPayHours * 24 AS StandardPayHours,              
               IIF(E.IsStandardPays>0, true, false) AS [IsStandardPays],                
               EE.EmailAddress AS [DefaultEmail],                   
               EE1.EmailAddress AS [DefaultEmailUsedForPayslips],   

               EP.Phone AS [Telephone1],                            
               EP.Description AS [Telephone1Description],           
               Tel2.Phone AS [Telephone2],                           
               Tel2.Description AS [Telephone2Description],         
               ED.PayRateKey AS [DefaultPayRateKey],                
               (select amount from Todays_Payrates where payratekey = ED.PayRateKey) AS [DefaultPayRateAmount],                
               D.Name AS [DefaultDepartment] 			             

            FROM ((((((((((Employee AS E  )        
               INNER JOIN Todays_taxTables as tt on tt.taxkey = E.TaxKey )                                                
               LEFT JOIN PayPeriod AS P ON E.PayPeriodId = P.Id)                                        
               LEFT JOIN EmpDepart AS ED ON (E.Id = ED.EmployeeId AND ED.DefaultDepartment = true))     
               LEFT JOIN EmpEmail AS EE ON (E.Id = EE.EmployeeId AND EE.[Default] = true))              
               LEFT JOIN EmpEmail AS EE1 ON (E.Id = EE1.EmployeeId AND EE1.ReceivesPayslips = true))    
               LEFT JOIN EmpPhone AS EP ON (E.Id = EP.EmployeeId AND EP.[Default] = true))              
               LEFT JOIN (SELECT EP1.Id, EP1.EmployeeId, EP1.Phone, EP1.Description FROM  EmpPhone AS EP1 WHERE                
                   (EP1.EmployeeId IN(                                                                                                                             
                       SELECT EmployeeId FROM EmpPhone WHERE [Default] = false GROUP BY EmployeeId HAVING COUNT(EmployeeId)=1 ORDER BY EmployeeId)      
                   OR EP1.Id IN (                                                                                                                           
                       SELECT FIRST(Id)  FROM EmpPhone WHERE [Default] = false GROUP BY EmployeeId HAVING COUNT(EmployeeId)>1 ORDER BY EmployeeId))     
                   AND [Default] = false) AS Tel2                                                                                                       
                   ON E.Id = Tel2.EmployeeId)                                                                                                           

                LEFT JOIN  
                 (SELECT   D1.Id,  
                   IIF(D6.Name is null, '', D6.Name + '\') + IIF(D5.Name is null, '', D5.Name  + '\') +       
                    IIF(D4.Name is null, '', D4.Name +  '\') + IIF(D3.Name is null, '', D3.Name +  '\') +      
                    IIF(D2.Name is null, '', D2.Name +  '\') + IIF(D1.Name is null, '', D1.Name) AS [Name]      
                    FROM     
                    (        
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
                    )                                                    
                    ) AS D                                               
                 ON ED.DepartmentId = D.Id)                              

                LEFT JOIN                    
                  (SELECT   L1.Id,           
                     IIF(L6.Name is null, '', L6.Name + '\') + IIF(L5.Name is null, '', L5.Name  + '\') +            
                     IIF(L4.Name is null, '', L4.Name +  '\') + IIF(L3.Name is null, '', L3.Name +  '\') +           
                     IIF(L2.Name is null, '', L2.Name +  '\') + IIF(L1.Name is null, '', L1.Name) AS [Name]    
                     FROM                
                     (                   
                     (                   
                     (                   
                     (                   
                     (                   
                     (                   
                     Location AS L1      
                     )                   
                     LEFT JOIN Location AS L2 on L2.Id = L1.ParentId     
                     )                                                   
                     LEFT JOIN Location AS L3 on L3.Id = L2.ParentId     
                     )                                                   
                     LEFT JOIN Location AS L4 on L4.Id = L3.ParentId     
                     )                                                   
                     LEFT JOIN Location AS L5 on L5.Id = L4.ParentId     
                     )                                                   
                     LEFT JOIN Location AS L6 on L6.Id = L5.ParentId     
                     )                                                   
                     ) AS L                                              
                  ON E.LocationId = L.Id)                                

               WHERE (E.EmployeeNo = :pEmpNo OR :pEmpNo = '')
                   AND ((:pTerm = 1 AND E.TerminateDate >= :pFromDate) OR E.TerminateDate IS NULL)          
                                                                             
               ORDER BY E.EmployeeNo) AS EView                                                                      
               WHERE (EView.RowNum  > CINT((:pPage-1)*:pPageSize)                                           
                   AND EView.RowNum <= CINT(:pPage*:pPageSize))  ")
            .AddEntity(typeof(WeEmployeeDetailView))
            .SetParameter("pEmpNo", empNo)
            .SetParameter("pTerm", 1)
            .SetParameter("pFromDate", DateTime.Parse("1970-01-01"))
            .SetParameter("pPage", 1)
            .SetParameter("pPageSize", 100)
            .List<WeEmployeeDetailView>();

            // The join chain can give one employee several rows, for example when two email rows
            // are flagged ReceivesPayslips or two EmpDepart rows are flagged as default. The INNER
            // JOIN on Todays_taxTables removes an employee whose TaxKey has no row there. That
            // case reaches this check as an empty result and returns null even though the employee
            // exists.
            if (!results.Any()) return null;

            // Takes the first mapped row. The outer SELECT has no ORDER BY of its own, so when
            // several rows come back, the row chosen follows the order the database returns them
            // in. This happens with repeated join matches, or with an empty number that lets up to
            // 100 employees through.
            return results.First();
        }

        /// <summary>
        /// Returns one employee mapped onto the basic view, or null when nothing matches. The SQL
        /// text is a copy of the one in GetEmployeeDetail, so an edit to one should be made to
        /// both. Telephone1 is the phone flagged Default. Telephone2 comes from the Tel2 subquery
        /// over non-default phones: an employee with exactly one such phone gets that phone, and
        /// one with several gets the row whose Id the FIRST aggregate picks for that employee's
        /// group. An employee with none gets nulls.
        /// </summary>
        public WeEmployeeBasicView GetEmployeeBasic(string empNo)
        {
            // Same folding as in GetEmployeeDetail: a null or empty number leaves the employee
            // filter open, and the first row of the page window is returned.
            if (string.IsNullOrEmpty(empNo))
            {
                empNo = "";
            }

            // The Department and Location subqueries build a backslash-separated path by following
            // ParentId up to five levels above the record and prefixing each ancestor name that is
            // not null. Take a department Payroll under Finance, under Head Office, which has no
            // parent: D6, D5 and D4 add nothing, giving Head Office\Finance\Payroll. Deeper trees
            // keep the six nearest names. EmploymentCategory codes 0, 1 and 2 become FullTime,
            // PartTime and Casual. StandardPayHours is multiplied by 24, so a stored 0.5 comes out
            // as 12.
            var results = _session.CreateSQLQuery(@"SELECT  * FROM (                                                        
            SELECT (SELECT COUNT(*) FROM Employee emp WHERE E.Id>=emp.Id            
                and (emp.EmployeeNo = :pEmpNo OR :pEmpNo = '')  
                AND ((:pTerm = 1 AND emp.TerminateDate >= :pFromDate) OR emp.TerminateDate IS NULL)             
                ) AS RowNum,           
               E.Id,                                                                
               E.EmployeeNo,                                                        
               E.LastName,           
               E.FirstName,          
               E.SecondName,         
               E.Title,              
               E.JobTitle,           
               E.KnownAs,           
               E.HomeAddress,        
               E.HomeCity,           
               E.HomeState,          
               E.HomePostcode,       
               E.HomeCountry,        

               E.PostalAddress,      
               E.PostalCity,         
               E.PostalState,        
               E.PostalPostcode,    
               E.PostalCountry,	 

               E.Birthday,          
                E.Gender,           
                E.MaritalStatus,    

                L.Name AS [Location],   
                P.Description AS [PayPeriod],   
                IIF (E.EmploymentCategory = 0, 'FullTime', IIF(E.EmploymentCategory = 1, 'PartTime', IIF (E.EmploymentCategory = 2, 'Casual'))) AS [EmploymentCategory],    
                E.EmploymentDate,       
               E.AwardDate,             
               E.TerminateDate,         
               E.TerminateReason,       
               E.AwardKey, 	         
               E.Salaried,              
               E.TaxKey,                
               E.SecondaryTaxKey,       
               E.TertiaryTaxKey,        
               E.ForthTaxKey,           
               E.FifthTaxKey,           
               E.TaxAdjustment,         
               E.TaxFileNo,             
               E.CanProvideTFNToSuperFund,      
               E.NonAustralianResident,         
               E.TimeCardNo,                    
               E.GLCode,                        
               E.SecurityPassNo,                
               E.UserPassword,                  
               tt.IncludesTaxFreeThreshold,
               tt.IncludesHELPDebt,
               tt.IncludesSFSSDebt,
               e.ClaimsFamilyTaxBenefit,
tt.FlatRateThreshold,
E.TFNDeclarationDate,
               E.Notes,                         
               E.NormalDayHours,                
               E.NormalDayHoursUseAward,        
               E.StandardPayHours * 24 AS StandardPayHours,              
               IIF(E.IsStandardPays>0, true, false) AS [IsStandardPays],                
               EE.EmailAddress AS [DefaultEmail],                   
               EE1.EmailAddress AS [DefaultEmailUsedForPayslips],   

               EP.Phone AS [Telephone1],                            
               EP.Description AS [Telephone1Description],           
               Tel2.Phone AS [Telephone2],                           
               Tel2.Description AS [Telephone2Description],         
               ED.PayRateKey AS [DefaultPayRateKey],                
               (select amount from Todays_Payrates where payratekey = ED.PayRateKey) AS [DefaultPayRateAmount],                
               D.Name AS [DefaultDepartment] 			             

            FROM ((((((((((Employee AS E  )        
               INNER JOIN Todays_taxTables as tt on tt.taxkey = E.TaxKey )                                                
               LEFT JOIN PayPeriod AS P ON E.PayPeriodId = P.Id)                                        
               LEFT JOIN EmpDepart AS ED ON (E.Id = ED.EmployeeId AND ED.DefaultDepartment = true))     
               LEFT JOIN EmpEmail AS EE ON (E.Id = EE.EmployeeId AND EE.[Default] = true))              
               LEFT JOIN EmpEmail AS EE1 ON (E.Id = EE1.EmployeeId AND EE1.ReceivesPayslips = true))    
               LEFT JOIN EmpPhone AS EP ON (E.Id = EP.EmployeeId AND EP.[Default] = true))              
               LEFT JOIN (SELECT EP1.Id, EP1.EmployeeId, EP1.Phone, EP1.Description FROM  EmpPhone AS EP1 WHERE                
                   (EP1.EmployeeId IN(                                                                                                                             
                       SELECT EmployeeId FROM EmpPhone WHERE [Default] = false GROUP BY EmployeeId HAVING COUNT(EmployeeId)=1 ORDER BY EmployeeId)      
                   OR EP1.Id IN (                                                                                                                           
                       SELECT FIRST(Id)  FROM EmpPhone WHERE [Default] = false GROUP BY EmployeeId HAVING COUNT(EmployeeId)>1 ORDER BY EmployeeId))     
                   AND [Default] = false) AS Tel2                                                                                                       
                   ON E.Id = Tel2.EmployeeId)                                                                                                           

                LEFT JOIN  
                 (SELECT   D1.Id,  
                   IIF(D6.Name is null, '', D6.Name + '\') + IIF(D5.Name is null, '', D5.Name  + '\') +       
                    IIF(D4.Name is null, '', D4.Name +  '\') + IIF(D3.Name is null, '', D3.Name +  '\') +      
                    IIF(D2.Name is null, '', D2.Name +  '\') + IIF(D1.Name is null, '', D1.Name) AS [Name]      
                    FROM     
                    (        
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
                    )                                                    
                    ) AS D                                               
                 ON ED.DepartmentId = D.Id)                              

                LEFT JOIN                    
                  (SELECT   L1.Id,           
                     IIF(L6.Name is null, '', L6.Name + '\') + IIF(L5.Name is null, '', L5.Name  + '\') +            
                     IIF(L4.Name is null, '', L4.Name +  '\') + IIF(L3.Name is null, '', L3.Name +  '\') +           
                     IIF(L2.Name is null, '', L2.Name +  '\') + IIF(L1.Name is null, '', L1.Name) AS [Name]    
                     FROM                
                     (                   
                     (                   
                     (                   
                     (                   
                     (                   
                     (                   
                     Location AS L1      
                     )                   
                     LEFT JOIN Location AS L2 on L2.Id = L1.ParentId     
                     )                                                   
                     LEFT JOIN Location AS L3 on L3.Id = L2.ParentId     
                     )                                                   
                     LEFT JOIN Location AS L4 on L4.Id = L3.ParentId     
                     )                                                   
                     LEFT JOIN Location AS L5 on L5.Id = L4.ParentId     
                     )                                                   
                     LEFT JOIN Location AS L6 on L6.Id = L5.ParentId     
                     )                                                   
                     ) AS L                                              
                  ON E.LocationId = L.Id)                                

               WHERE (E.EmployeeNo = :pEmpNo OR :pEmpNo = '')
                   AND ((:pTerm = 1 AND E.TerminateDate >= :pFromDate) OR E.TerminateDate IS NULL)          
                                                                             
               ORDER BY E.EmployeeNo) AS EView                                                                      
               WHERE (EView.RowNum  > CINT((:pPage-1)*:pPageSize)                                           
                   AND EView.RowNum <= CINT(:pPage*:pPageSize))  ")
                .AddEntity(typeof(WeEmployeeBasicView))
                .SetParameter("pEmpNo", empNo)
                .SetParameter("pTerm", 1)
                .SetParameter("pFromDate", DateTime.Parse("1970-01-01"))
                .SetParameter("pPage", 1)
                .SetParameter("pPageSize", 100)
                .List<WeEmployeeBasicView>();

            // An empty result maps to null rather than an exception, so callers must test for
            // null. GetEmployee follows the same convention through FirstOrDefault.
            if (!results.Any()) return null;

            return results.First();
        }


        /// <summary>
        /// Returns one page of full employee rows. includeTerminated and terminatedSince decide
        /// which Ids GetEmpIdList returns; page is 1-based, and pageSize counts Ids, not rows. The
        /// page is cut from the Id array in ascending Id order, but its rows come back sorted by
        /// EmployeeNo. A page past the end yields an empty list with the real total still attached.
        /// </summary>
        public PagedObject<WeEmployeeDetailView> WeGetEmpDetails(bool? includeTerminated = null,
           DateTime? terminatedSince = null, 
           int page = 1, int pageSize = 1000)

        {
            // Converts the nullable flag into the 0 or 1 that the SQL tests with :pTerm = 1. Null
            // and false both give 0, which limits the Id list to employees with no TerminateDate.
            int iTerm = 0;
            if (includeTerminated != null && (bool) includeTerminated)
            {
                iTerm = 1;
            }

            // The Id array drives the paging: its order is the one the SQL's ORDER BY id returns,
            // repeated Ids are removed, and its length becomes the total reported to the caller.
            // changedSince is passed as null, so the audit-based branch of GetEmpIdList is not
            // used here.
            var recIds = GetEmpIdList(iTerm, null, terminatedSince);
            var totalCount = recIds.Count();
            var recs = new List<WeEmployeeDetailView>();

            var subList = new List<long>();
            // These are zero-based slice bounds into recIds, with the end exclusive. Page 3 with
            // pageSize 1000 covers positions 2000 up to 3000. page must be 1 or more, because page
            // 0 gives a start of -1000 and the copy loop would index outside the array.
            var startRecNo = (page - 1) * pageSize;
            var endRecNo = page * pageSize;
            // Skips the fetch when the slice starts at or past the end of the array. With 2500 Ids
            // and pageSize 1000, page 3 passes because 2000 < 2500. Page 4 fails both tests, since
            // 4000 > 2500 and 3000 >= 2500, so it returns an empty page. Keeping the fetch inside
            // this block also keeps the IN list from being built with no Ids.
            if (endRecNo <= totalCount || startRecNo < totalCount)
            {
                // Clamps a partial last page: with 2500 Ids, page 3 stops at position 2500 and
                // holds 500 Ids.
                if (endRecNo > recIds.Count())
                {
                    endRecNo = recIds.Count();
                }

                for (var i = startRecNo; i < endRecNo; i++)
                {
                    subList.Add(recIds[i]);
                }

                // Fetches rows for the page's Ids with a SQL text that differs from the
                // single-employee query in several ways. Location and Department are plain names,
                // not parent paths. A null MaritalStatus becomes Unknown and an empty one becomes
                // UnKnown. DefaultPayRateKey carries the pay rate's Description, and the two
                // phones are the ones described Home and Mobile. No termination filter appears,
                // because the Id list has already applied it.
                var sqlCommand = string.Format(@" select  
               E.Id,                                                               
               E.EmployeeNo,                                                       
               E.LastName,          
               E.FirstName,         
               E.SecondName,        
               E.Title,             
               E.JobTitle,          
               E.KnownAs,          
               E.HomeAddress,       
               E.HomeCity,          
               E.HomeState,         
               E.HomePostcode,      
               E.HomeCountry,       

               E.PostalAddress,     
               E.PostalCity,        
               E.PostalState,       
               E.PostalPostcode,   
               E.PostalCountry,	

               E.Birthday,         
                E.Gender,          
               IIF (IsNull(E.MaritalStatus), 'Unknown', IIF (E.MaritalStatus = '', 'UnKnown', E.MaritalStatus)) AS [MaritalStatus],                                                       

                L.Name AS [Location],  
                P.Description AS [PayPeriod],  
                IIF (E.EmploymentCategory = 0, 'FullTime', IIF(E.EmploymentCategory = 1, 'PartTime', IIF (E.EmploymentCategory = 2, 'Casual'))) AS [EmploymentCategory],   
                E.EmploymentDate,      
               E.AwardDate,            
               E.TerminateDate,        
               E.TerminateReason,      
               E.AwardKey, 	        
               E.Salaried,             
               E.TaxKey,               
               E.SecondaryTaxKey,      
               E.TertiaryTaxKey,       
               E.ForthTaxKey,          
               E.FifthTaxKey,          
               E.TaxAdjustment,        
               E.TaxFileNo,            
               E.CanProvideTFNToSuperFund,     
               E.NonAustralianResident,        
               E.TimeCardNo,                   
               E.GLCode,                       
               E.SecurityPassNo,               
               E.UserPassword,                 
               E.Notes,                        
               E.NormalDayHours,               
               E.NormalDayHoursUseAward,       
               E.StandardPayHours * 24 AS StandardPayHours,             
               IIF(E.IsStandardPays>0, true, false) AS [IsStandardPays],               
               EE.EmailAddress AS [DefaultEmail],                  
               EE1.EmailAddress AS [DefaultEmailUsedForPayslips],  

               EP.Phone AS [Telephone1],                           
               EP.Description AS [Telephone1Description],          
               Tel2.Phone AS [Telephone2],                          
               Tel2.Description AS [Telephone2Description],        
               PR.Description AS [DefaultPayRateKey],               
               (select amount from Todays_Payrates where payratekey = ED.PayRateKey) AS [DefaultPayRateAmount],               
               D.Name AS [DefaultDepartment],
                           E.ClaimsFamilyTaxBenefit,			   
			               E.TFNDeclarationDate,
			               TT.IncludesTaxFreeThreshold,
                           TT.IncludesHELPDebt,
                           TT.IncludesSFSSDebt,
                           TT.FlatRateThreshold

	                       FROM ((((((((((((Employee AS E   LEFT JOIN EmpPosition AS EPo ON E.Id = EPo.EmployeeId)  
                           INNER JOIN Todays_TaxTables as [TT] ON E.TaxKey = TT.TaxKey)
	                       LEFT JOIN [Position] AS Pos ON EPo.PositionId = Pos.Id)                                                           
               left JOIN PayPeriod AS P ON E.PayPeriodId = P.Id)                                       
               left JOIN EmpDepart AS ED ON (E.Id = ED.EmployeeId AND ED.DefaultDepartment = true))    
               left JOIN Todays_Payrates AS PR ON (PR.PayRateKey = ED.PayRateKey )) 
               LEFT JOIN EmpEmail AS EE ON (E.Id = EE.EmployeeId AND EE.[Default] = true))             
               LEFT JOIN EmpEmail AS EE1 ON (E.Id = EE1.EmployeeId AND EE1.ReceivesPayslips = true))   
               LEFT JOIN EmpPhone AS EP ON (E.Id = EP.EmployeeId AND EP.description = 'Home'))             
               LEFT JOIN EmpPhone AS Tel2 ON (E.Id = Tel2.EmployeeId AND Tel2.description = 'Mobile'))             
                LEFT JOIN Department AS D ON ED.DepartmentId = D.Id)                             
                LEFT JOIN Location AS L ON E.LocationId = L.Id)                               

               WHERE (E.Id IN ({0}))	                                        
                  
               ORDER BY E.EmployeeNo", 
                    string.Join(",", subList));

                // Employees among the page's Ids whose TaxKey has no Todays_TaxTables row are
                // removed by the INNER JOIN. A page can therefore hold fewer records than its
                // slice of Ids while totalCount still counts them.
                recs.AddRange(_session.CreateSQLQuery(sqlCommand)
                    .AddEntity(typeof(WeEmployeeDetailView)).List<WeEmployeeDetailView>());
                // The EmpPosition and Position joins add no columns but give one row per position.
                // The email, phone and department joins can also match more than once, so an Id
                // can come back several times. Grouping by Id keeps the first row of each group.
                // GroupBy yields groups in first-seen order, so the EmployeeNo sort from the SQL
                // survives.
                recs = recs.GroupBy(e => e.Id)
                    .Select(e => e.FirstOrDefault()).ToList();
            }
            
            // Hands the mapper the page's records with the requested page, size and full Id count.
            // That count need not equal recs.Count when rows were removed or the page lies past
            // the end.
            return PagedListMapper.NHibernateListToPagedObject(recs, page, 
                pageSize, totalCount);
        }

        /// <summary>
        /// Basic-view counterpart of WeGetEmpDetails, using the same Id list, slicing and guard.
        /// Its SQL text differs: Location and Department are parent paths, the phones come from the
        /// default-flag logic, and the rows are not grouped by Id afterwards.
        /// </summary>
        public PagedObject<WeEmployeeBasicView> WeGetEmpBasics(bool? includeTerminated = null,
           DateTime? terminatedSince = null,
            int page = 1, int pageSize = 1000)
        {
            int iTerm = 0;
            if (includeTerminated != null && (bool)includeTerminated)
            {
                iTerm = 1;
            }

            // terminatedSince matters only when includeTerminated is true. With iTerm 0,
            // GetEmpIdList takes its active-only branch and ignores the date.
            var recIds  = GetEmpIdList(iTerm, null, terminatedSince);
            var totalCount = recIds.Count();
            var subList = new List<long>();
            IList<WeEmployeeBasicView> recs = new List<WeEmployeeBasicView>();

            var startRecNo = (page - 1) * pageSize;
            var endRecNo = page * pageSize;

            // Same guard as WeGetEmpDetails. The fetch runs only when the slice begins inside the
            // Id array, so with page of 1 or more and a positive pageSize the IN list receives at
            // least one Id.
            if (endRecNo <= totalCount || startRecNo < totalCount)
            {

                if (endRecNo > recIds.Count())
                {
                    endRecNo = recIds.Count();
                }

                for (var i = startRecNo; i < endRecNo; i++)
                {
                    subList.Add(recIds[i]);
                }

                // Repeats the termination test on the fetched rows. With pTerm 0 it keeps rows
                // whose TerminateDate is null, the same set GetEmpIdList already chose. With pTerm
                // 1 the two branches together admit every row, so terminatedSince is not checked
                // again and the Id list alone decides the date cut-off.
                string sqlCommand = string.Format(@"   select E.Id,                                                                  E.EmployeeNo,                                                          E.LastName,             E.FirstName,            E.SecondName,           E.Title,                E.JobTitle,             E.HomeAddress,          E.HomeCity,             E.HomeState,            E.HomePostcode,         E.HomeCountry,          E.PostalAddress,        E.PostalCity,           E.PostalState,          E.PostalPostcode,      E.PostalCountry,	   E.Birthday,             E.Gender,              E.MaritalStatus,       L.Name AS [Location],      P.Description AS [PayPeriod],      IIF (E.EmploymentCategory = 0, 'FullTime', IIF(E.EmploymentCategory = 1, 'PartTime', IIF (E.EmploymentCategory = 2, 'Casual'))) AS [EmploymentCategory],       E.EmploymentDate,         E.AwardDate,               E.TerminateDate,           E.TerminateReason,         E.AwardKey, 	           E.Salaried,                E.TaxKey,                  E.SecondaryTaxKey,         E.TertiaryTaxKey,          E.ForthTaxKey,             E.FifthTaxKey,             E.TaxAdjustment,           E.TaxFileNo,               E.CanProvideTFNToSuperFund,        E.NonAustralianResident,           E.TimeCardNo,                      E.GLCode,                          E.SecurityPassNo,                  E.UserPassword,                    E.Notes,                           E.NormalDayHours,                  E.NormalDayHoursUseAward,          E.StandardPayHours * 24 AS StandardPayHours,                IIF(E.IsStandardPays>0, true, false) AS [IsStandardPays],                  EE.EmailAddress AS [DefaultEmail],                     EE1.EmailAddress AS [DefaultEmailUsedForPayslips],     EP.Phone AS [Telephone1],                              EP.Description AS [Telephone1Description],             Tel2.Phone AS [Telephone2],                             Tel2.Description AS [Telephone2Description],           ED.PayRateKey AS [DefaultPayRateKey],                  (select amount from Todays_Payrates where payratekey = ED.PayRateKey) AS [DefaultPayRateAmount],                  D.Name AS [DefaultDepartment] 			            FROM (((((((((Employee AS E  )                                                                LEFT JOIN PayPeriod AS P ON E.PayPeriodId = P.Id)                                          LEFT JOIN EmpDepart AS ED ON (E.Id = ED.EmployeeId AND ED.DefaultDepartment = true))       LEFT JOIN EmpEmail AS EE ON (E.Id = EE.EmployeeId AND EE.[Default] = true))                LEFT JOIN EmpEmail AS EE1 ON (E.Id = EE1.EmployeeId AND EE1.ReceivesPayslips = true))      LEFT JOIN EmpPhone AS EP ON (E.Id = EP.EmployeeId AND EP.[Default] = true))                LEFT JOIN (SELECT EP1.Id, EP1.EmployeeId, EP1.Phone, EP1.Description FROM  EmpPhone AS EP1 WHERE                      (EP1.EmployeeId IN(                                                                                                                                       SELECT EmployeeId FROM EmpPhone WHERE [Default] = false GROUP BY EmployeeId HAVING COUNT(EmployeeId)=1 ORDER BY EmployeeId)            OR EP1.Id IN (                                                                                                                                     SELECT FIRST(Id)  FROM EmpPhone WHERE [Default] = false GROUP BY EmployeeId HAVING COUNT(EmployeeId)>1 ORDER BY EmployeeId))           AND [Default] = false) AS Tel2                                                                                                             ON E.Id = Tel2.EmployeeId)                                                                                                              LEFT JOIN      (SELECT   D1.Id,         IIF(D6.Name is null, '', D6.Name + '\') + IIF(D5.Name is null, '', D5.Name  + '\') +              IIF(D4.Name is null, '', D4.Name +  '\') + IIF(D3.Name is null, '', D3.Name +  '\') +             IIF(D2.Name is null, '', D2.Name +  '\') + IIF(D1.Name is null, '', D1.Name) AS [Name]             FROM            (               (               (               (               (               (               Department AS D1           )                           LEFT JOIN Department AS D2 on D2.Id = D1.ParentId           )                                                           LEFT JOIN Department AS D3 on D3.Id = D2.ParentId           )                                                           LEFT JOIN Department AS D4 on D4.Id = D3.ParentId           )                                                           LEFT JOIN Department AS D5 on D5.Id = D4.ParentId           )                                                           LEFT JOIN Department AS D6 on D6.Id = D5.ParentId           )                                                           ) AS D                                                   ON ED.DepartmentId = D.Id)                                 LEFT JOIN                         (SELECT   L1.Id,                   IIF(L6.Name is null, '', L6.Name + '\') + IIF(L5.Name is null, '', L5.Name  + '\') +                    IIF(L4.Name is null, '', L4.Name +  '\') + IIF(L3.Name is null, '', L3.Name +  '\') +                   IIF(L2.Name is null, '', L2.Name +  '\') + IIF(L1.Name is null, '', L1.Name) AS [Name]            FROM                        (                           (                           (                           (                           (                           (                           Location AS L1              )                           LEFT JOIN Location AS L2 on L2.Id = L1.ParentId             )                                                           LEFT JOIN Location AS L3 on L3.Id = L2.ParentId             )                                                           LEFT JOIN Location AS L4 on L4.Id = L3.ParentId             )                                                           LEFT JOIN Location AS L5 on L5.Id = L4.ParentId             )                                                           LEFT JOIN Location AS L6 on L6.Id = L5.ParentId             )                                                           ) AS L                                                   ON E.LocationId = L.Id)                                  WHERE (E.Id IN ({0}))	                                               AND (((:pTerm = 1) AND (NOT E.TerminateDate IS NULL)) OR (E.TerminateDate IS NULL))            ORDER BY E.EmployeeNo", string.Join(",", subList));

                // Assigns the query result as returned, one row per join match. An employee
                // matched by more than one default department, payslip email or default phone row
                // appears more than once in recs.
                recs = _session.CreateSQLQuery(sqlCommand)
                    .AddEntity(typeof(WeEmployeeBasicView))
                    .SetParameter("pTerm", iTerm)
                    .List<WeEmployeeBasicView>();
            }
            // The total passed here is the Id count, so the page arithmetic follows Ids rather
            // than returned rows.
            return PagedListMapper.NHibernateListToPagedObject(recs, page, pageSize, totalCount);
        }

        /// <summary>
        /// Returns one page of basic rows for employees with audit entries at or after
        /// changedSince. When changedSince is null or more than two years before today,
        /// GetEmpIdList uses its plain branches. The Id list then matches what WeGetEmpBasics gives
        /// without a termination date.
        /// </summary>
        public PagedObject<WeEmployeeBasicView> WeGetEmpBasicsChangedSince(
            bool? includeTerminated = null,
                DateTime? changedSince = null, 
                int page = 1, int pageSize = 1000)
        {
            int iTerm = 0;
            if (includeTerminated != null && (bool)includeTerminated)
            {
                iTerm = 1;
            }

            // terminatedSince is not passed, so no termination date cut-off applies in either
            // branch of GetEmpIdList. With includeTerminated true, terminated and active employees
            // are both eligible.
            var recIds = GetEmpIdList(iTerm, changedSince);
            var totalCount = recIds.Count();
            IList<WeEmployeeBasicView> recs = new List<WeEmployeeBasicView>();
            var subList = new List<long>();
            var startRecNo = (page - 1) * pageSize;
            var endRecNo = page * pageSize;

            if (endRecNo <= totalCount || startRecNo < totalCount)
            {
                // Clamps a partial last page, as in WeGetEmpBasics.
                if (endRecNo > recIds.Count())
                {
                    endRecNo = recIds.Count();
                }

                for (var i = startRecNo; i < endRecNo; i++)
                {
                    subList.Add(recIds[i]);
                }

                // The SQL text, including the repeated pTerm test, is identical to the one in
                // WeGetEmpBasics, so the two copies should be edited together.
                var sqlCommand = string.Format(@"   select E.Id,                                                                  E.EmployeeNo,                                                          E.LastName,             E.FirstName,            E.SecondName,           E.Title,                E.JobTitle,             E.HomeAddress,          E.HomeCity,             E.HomeState,            E.HomePostcode,         E.HomeCountry,          E.PostalAddress,        E.PostalCity,           E.PostalState,          E.PostalPostcode,      E.PostalCountry,	   E.Birthday,             E.Gender,              E.MaritalStatus,       L.Name AS [Location],      P.Description AS [PayPeriod],      IIF (E.EmploymentCategory = 0, 'FullTime', IIF(E.EmploymentCategory = 1, 'PartTime', IIF (E.EmploymentCategory = 2, 'Casual'))) AS [EmploymentCategory],       E.EmploymentDate,         E.AwardDate,               E.TerminateDate,           E.TerminateReason,         E.AwardKey, 	           E.Salaried,                E.TaxKey,                  E.SecondaryTaxKey,         E.TertiaryTaxKey,          E.ForthTaxKey,             E.FifthTaxKey,             E.TaxAdjustment,           E.TaxFileNo,               E.CanProvideTFNToSuperFund,        E.NonAustralianResident,           E.TimeCardNo,                      E.GLCode,                          E.SecurityPassNo,                  E.UserPassword,                    E.Notes,                           E.NormalDayHours,                  E.NormalDayHoursUseAward,          E.StandardPayHours * 24 AS StandardPayHours,                IIF(E.IsStandardPays>0, true, false) AS [IsStandardPays],                  EE.EmailAddress AS [DefaultEmail],                     EE1.EmailAddress AS [DefaultEmailUsedForPayslips],     EP.Phone AS [Telephone1],                              EP.Description AS [Telephone1Description],             Tel2.Phone AS [Telephone2],                             Tel2.Description AS [Telephone2Description],           ED.PayRateKey AS [DefaultPayRateKey],                  (select amount from Todays_Payrates where payratekey = ED.PayRateKey) AS [DefaultPayRateAmount],                  D.Name AS [DefaultDepartment] 			            FROM (((((((((Employee AS E  )                                                                LEFT JOIN PayPeriod AS P ON E.PayPeriodId = P.Id)                                          LEFT JOIN EmpDepart AS ED ON (E.Id = ED.EmployeeId AND ED.DefaultDepartment = true))       LEFT JOIN EmpEmail AS EE ON (E.Id = EE.EmployeeId AND EE.[Default] = true))                LEFT JOIN EmpEmail AS EE1 ON (E.Id = EE1.EmployeeId AND EE1.ReceivesPayslips = true))      LEFT JOIN EmpPhone AS EP ON (E.Id = EP.EmployeeId AND EP.[Default] = true))                LEFT JOIN (SELECT EP1.Id, EP1.EmployeeId, EP1.Phone, EP1.Description FROM  EmpPhone AS EP1 WHERE                      (EP1.EmployeeId IN(                                                                                                                                       SELECT EmployeeId FROM EmpPhone WHERE [Default] = false GROUP BY EmployeeId HAVING COUNT(EmployeeId)=1 ORDER BY EmployeeId)            OR EP1.Id IN (                                                                                                                                     SELECT FIRST(Id)  FROM EmpPhone WHERE [Default] = false GROUP BY EmployeeId HAVING COUNT(EmployeeId)>1 ORDER BY EmployeeId))           AND [Default] = false) AS Tel2                                                                                                             ON E.Id = Tel2.EmployeeId)                                                                                                              LEFT JOIN      (SELECT   D1.Id,         IIF(D6.Name is null, '', D6.Name + '\') + IIF(D5.Name is null, '', D5.Name  + '\') +              IIF(D4.Name is null, '', D4.Name +  '\') + IIF(D3.Name is null, '', D3.Name +  '\') +             IIF(D2.Name is null, '', D2.Name +  '\') + IIF(D1.Name is null, '', D1.Name) AS [Name]             FROM            (               (               (               (               (               (               Department AS D1           )                           LEFT JOIN Department AS D2 on D2.Id = D1.ParentId           )                                                           LEFT JOIN Department AS D3 on D3.Id = D2.ParentId           )                                                           LEFT JOIN Department AS D4 on D4.Id = D3.ParentId           )                                                           LEFT JOIN Department AS D5 on D5.Id = D4.ParentId           )                                                           LEFT JOIN Department AS D6 on D6.Id = D5.ParentId           )                                                           ) AS D                                                   ON ED.DepartmentId = D.Id)                                 LEFT JOIN                         (SELECT   L1.Id,                   IIF(L6.Name is null, '', L6.Name + '\') + IIF(L5.Name is null, '', L5.Name  + '\') +                    IIF(L4.Name is null, '', L4.Name +  '\') + IIF(L3.Name is null, '', L3.Name +  '\') +                   IIF(L2.Name is null, '', L2.Name +  '\') + IIF(L1.Name is null, '', L1.Name) AS [Name]            FROM                        (                           (                           (                           (                           (                           (                           Location AS L1              )                           LEFT JOIN Location AS L2 on L2.Id = L1.ParentId             )                                                           LEFT JOIN Location AS L3 on L3.Id = L2.ParentId             )                                                           LEFT JOIN Location AS L4 on L4.Id = L3.ParentId             )                                                           LEFT JOIN Location AS L5 on L5.Id = L4.ParentId             )                                                           LEFT JOIN Location AS L6 on L6.Id = L5.ParentId             )                                                           ) AS L                                                   ON E.LocationId = L.Id)                                  WHERE (E.Id IN ({0}))	                                               AND (((:pTerm = 1) AND (NOT E.TerminateDate IS NULL)) OR (E.TerminateDate IS NULL))            ORDER BY E.EmployeeNo", string.Join(",", subList));

                recs = _session.CreateSQLQuery(sqlCommand)
                    .AddEntity(typeof(WeEmployeeBasicView))
                    .SetParameter("pTerm", iTerm)
                    .List<WeEmployeeBasicView>();
            }

            // Returns the same paged shape as WeGetEmpBasics, with the total taken from the
            // audit-based Id list.
            return PagedListMapper.NHibernateListToPagedObject(recs, page, pageSize, totalCount);
        }

        /// <summary>
        /// Detail-view counterpart of WeGetEmpBasicsChangedSince, using the SQL from
        /// WeGetEmpDetails. Its paging parameters are named page1 and pageSize1, so callers that
        /// pass named arguments must use those names.
        /// </summary>
        public PagedObject<WeEmployeeDetailView> WeGetEmpDetailsChangedSince(bool? includeTerminated = null,
                    DateTime? changedSince = null, int page1 = 1, int pageSize1 = 1000)

        {
            int iTerm = 0;
            if (includeTerminated != null && (bool)includeTerminated)
            {
                iTerm = 1;
            }

            var recIds = GetEmpIdList(iTerm, changedSince);
            var totalCount = recIds.Count();
            // Ceiling division for the page count: 2500 Ids at pageSize1 1000 give 2 full pages
            // plus 1 for the remaining 500, so 3. pageSize1 must not be 0, which would throw
            // DivideByZeroException here.
            var totPages = totalCount / pageSize1 + (totalCount % pageSize1 > 0 ? 1 : 0);
            var recs = new List<WeEmployeeDetailView>();

            // Has the same effect as the start-inside-the-array test in the other paged methods.
            // With 3 pages, page1 3 fetches positions 2000 to 2499 and page1 4 returns an empty
            // page. With no Ids, totPages is 0 and nothing is fetched. A page1 below 1 also passes
            // this test and would index before the start of the array.
            if (page1 <= totPages)
            {

                var subList = new List<long>();
                var startRecNo = (page1 - 1) * pageSize1;
                var endRecNo = page1 * pageSize1;

                if (endRecNo > recIds.Count())
                {
                    endRecNo = recIds.Count();
                }

                for (var i = startRecNo; i < endRecNo; i++)
                {
                    subList.Add(recIds[i]);
                }

                // Same SQL as in WeGetEmpDetails, with plain Location and Department names and the
                // Home and Mobile phones; keep the two copies in step.
                var sqlCommand = string.Format(@" select  
               E.Id,                                                               
               E.EmployeeNo,                                                       
               E.LastName,          
               E.FirstName,         
               E.SecondName,        
               E.Title,             
               E.JobTitle,          
               E.KnownAs,          
               E.HomeAddress,       
               E.HomeCity,          
               E.HomeState,         
               E.HomePostcode,      
               E.HomeCountry,       

               E.PostalAddress,     
               E.PostalCity,        
               E.PostalState,       
               E.PostalPostcode,   
               E.PostalCountry,	

               E.Birthday,         
                E.Gender,          
               IIF (IsNull(E.MaritalStatus), 'Unknown', IIF (E.MaritalStatus = '', 'UnKnown', E.MaritalStatus)) AS [MaritalStatus],                                                       

                L.Name AS [Location],  
                P.Description AS [PayPeriod],  
                IIF (E.EmploymentCategory = 0, 'FullTime', IIF(E.EmploymentCategory = 1, 'PartTime', IIF (E.EmploymentCategory = 2, 'Casual'))) AS [EmploymentCategory],   
                E.EmploymentDate,      
               E.AwardDate,            
               E.TerminateDate,        
               E.TerminateReason,      
               E.AwardKey, 	        
               E.Salaried,             
               E.TaxKey,               
               E.SecondaryTaxKey,      
               E.TertiaryTaxKey,       
               E.ForthTaxKey,          
               E.FifthTaxKey,          
               E.TaxAdjustment,        
               E.TaxFileNo,            
               E.CanProvideTFNToSuperFund,     
               E.NonAustralianResident,        
               E.TimeCardNo,                   
               E.GLCode,                       
               E.SecurityPassNo,               
               E.UserPassword,                 
               E.Notes,                        
               E.NormalDayHours,               
               E.NormalDayHoursUseAward,       
               E.StandardPayHours * 24 AS StandardPayHours,             
               IIF(E.IsStandardPays>0, true, false) AS [IsStandardPays],               
               EE.EmailAddress AS [DefaultEmail],                  
               EE1.EmailAddress AS [DefaultEmailUsedForPayslips],  

               EP.Phone AS [Telephone1],                           
               EP.Description AS [Telephone1Description],          
               Tel2.Phone AS [Telephone2],                          
               Tel2.Description AS [Telephone2Description],        
               PR.Description AS [DefaultPayRateKey],               
               (select amount from Todays_Payrates where payratekey = ED.PayRateKey) AS [DefaultPayRateAmount],               
               D.Name AS [DefaultDepartment],
                           E.ClaimsFamilyTaxBenefit,			   
			               E.TFNDeclarationDate,
			               TT.IncludesTaxFreeThreshold,
                           TT.IncludesHELPDebt,
                           TT.IncludesSFSSDebt,
                           TT.FlatRateThreshold

	                       FROM ((((((((((((Employee AS E   LEFT JOIN EmpPosition AS EPo ON E.Id = EPo.EmployeeId)  
                           INNER JOIN Todays_TaxTables as [TT] ON E.TaxKey = TT.TaxKey)
	                       LEFT JOIN [Position] AS Pos ON EPo.PositionId = Pos.Id)                                                           
               left JOIN PayPeriod AS P ON E.PayPeriodId = P.Id)                                       
               left JOIN EmpDepart AS ED ON (E.Id = ED.EmployeeId AND ED.DefaultDepartment = true))    
               left JOIN Todays_Payrates AS PR ON (PR.PayRateKey = ED.PayRateKey )) 
               LEFT JOIN EmpEmail AS EE ON (E.Id = EE.EmployeeId AND EE.[Default] = true))             
               LEFT JOIN EmpEmail AS EE1 ON (E.Id = EE1.EmployeeId AND EE1.ReceivesPayslips = true))   
               LEFT JOIN EmpPhone AS EP ON (E.Id = EP.EmployeeId AND EP.description = 'Home'))             
               LEFT JOIN EmpPhone AS Tel2 ON (E.Id = Tel2.EmployeeId AND Tel2.description = 'Mobile'))             
                LEFT JOIN Department AS D ON ED.DepartmentId = D.Id)                             
                LEFT JOIN Location AS L ON E.LocationId = L.Id)                               

               WHERE (E.Id IN ({0}))	                                        
                  
               ORDER BY E.EmployeeNo", string.Join(",", subList));

                recs.AddRange(_session.CreateSQLQuery(sqlCommand)
                    .AddEntity(typeof(WeEmployeeDetailView)).List<WeEmployeeDetailView>());
                // Removes the repeated rows that the position, email, phone and department joins
                // produce, keeping the first row for each Id in EmployeeNo order.
                recs = recs.GroupBy(e => e.Id)
                    .Select(e => e.FirstOrDefault()).ToList();
            }
            return PagedListMapper.NHibernateListToPagedObject(recs, page1, 
            pageSize1, totalCount);
        }

        /// <summary>
        /// Counts employees that match an employee number and a termination filter, using one COUNT
        /// query. An empty empNo counts everyone who passes the termination test. iTerm 1 adds
        /// employees terminated on or after terminatedSince to those with no TerminateDate, while
        /// iTerm 0 counts just the latter.
        /// </summary>
        public int GetTotalRecEmpView(string empNo, int iTerm, DateTime? terminatedSince)
        {
            try
            {
                // Each piece ends in spaces, so the concatenated SQL keeps word boundaries between
                // its clauses.
                var results = _session.CreateSQLQuery(@"SELECT COUNT(*) AS [Count] from Employee               " +
                   @"WHERE (EmployeeNo = :pEmpNo OR :pEmpNo = """")        " +
                   @"AND ((:pTerm = 1 AND TerminateDate >= :pFromDate)    " +
                   @"OR (TerminateDate IS NULL))                           ")
                    .SetParameter("pEmpNo", empNo)
                    .SetParameter("pTerm", iTerm)
                    .SetParameter("pFromDate", terminatedSince)
                    .List<int>();
                // Stays 0 when the query yields no row; otherwise the single COUNT value is
                // returned.
                var countVal = 0;
                if (results.Count > 0)
                {
                    countVal = results[0];
                }
                return countVal;
            }

            catch (Exception ex)
            {
                // Writes the message to the console, then rethrows with throw; so the caller still
                // receives the original exception and stack trace.
                Console.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the employee Ids that a paged query should cover, with repeats removed. A recent
        /// changedSince selects employees with audit entries since that time, and terminatedSince
        /// is then ignored. Otherwise, iTerm 1 with terminatedSince selects active employees plus
        /// those terminated on or after that date. Failing both, iTerm 1 selects every employee and
        /// iTerm 0 selects those with no TerminateDate.
        /// </summary>
        public long[] GetEmpIdList(int iTerm, DateTime? changedSince = null,
            DateTime? terminatedSince = null)
        {
            IList results = null;

            if (changedSince != null)
            {
                // A changedSince more than two years before today is dropped, so such a request
                // gets the full list from the plain branches instead of the audit query. A
                // changedSince from three years ago, for instance, returns the same Ids as passing
                // null.
                if (((DateTime)changedSince).AddYears(2) < DateTime.Today)
                {
                    changedSince = null;
                }
            }

            if (changedSince == null)
            {
                // Returns active employees plus those whose TerminateDate is on or after
                // terminatedSince. The pTerm test is always true here, because this branch
                // requires iTerm 1.
                if (iTerm == 1 && terminatedSince != null)
                {
                    results = _session.CreateSQLQuery(" select Id from Employee " +
                           @"where (((:pTerm = 1) AND " +
                           @"(TerminateDate >= :pTermSince)) OR " +
                           @"(TerminateDate IS NULL)) " +
                           @"order by id")
                        .SetParameter("pTerm", iTerm)
                        .SetParameter("pTermSince", terminatedSince).List();
                }
                else
                {
                    // With iTerm 1 the two conditions cover terminated and active rows, so every
                    // employee is listed. With iTerm 0, only rows whose TerminateDate is null
                    // remain.
                    results = _session.CreateSQLQuery(" select Id from Employee " +
                           @"where (((:pTerm = 1) AND " +
                           @"(NOT TerminateDate IS NULL)) OR " +
                           @"(TerminateDate IS NULL)) " +
                           @"order by id")
                        .SetParameter("pTerm", iTerm).List();
                }
            }
            else
            {
                // Collects the Ids of employees touched in the audit log since changedSince. Each
                // UNION arm joins AuditHeader rows for one child table to that table through
                // TableIdentification, then to the owning employee. The last arm matches EMPLOYEE
                // entries straight to Employee.Id. UNION removes Ids repeated across arms, and
                // ORDER BY 1 sorts them. A new tracked table needs an arm of the same shape.
                results = _session.CreateSQLQuery(@"				
SELECT Employee.Id FROM ((AuditHeader)
inner join EMPLEAVE on EMPLEAVE.id = AuditHeader.TableIdentification)
inner join employee on employee.id = EMPLEAVE.EmployeeId
WHERE  TableName =  'EMPLEAVE' AND TableIdentification > 0 AND AuditDateTime >= :pChangeSince 
AND (((:pTerm = 1) AND (NOT TerminateDate IS NULL)) OR (TerminateDate IS NULL))
union
SELECT Employee.Id FROM ((AuditHeader)
inner join EMPBANK on EMPBANK.id = AuditHeader.TableIdentification)
inner join employee on employee.id = EMPBANK.EmployeeId
WHERE  TableName =  'EMPBANK' AND TableIdentification > 0 AND AuditDateTime >= :pChangeSince 
AND (((:pTerm = 1) AND (NOT TerminateDate IS NULL)) OR (TerminateDate IS NULL))
union
SELECT Employee.Id FROM ((AuditHeader)
inner join EMPDEPART on EMPDEPART.id = AuditHeader.TableIdentification)
inner join employee on employee.id = EMPDEPART.EmployeeId
WHERE  TableName =  'EMPDEPART' AND TableIdentification > 0 AND AuditDateTime >= :pChangeSince 
AND (((:pTerm = 1) AND (NOT TerminateDate IS NULL)) OR (TerminateDate IS NULL))
union
SELECT Employee.Id FROM ((AuditHeader)
inner join EMPGPCERTALLOW on EMPGPCERTALLOW.id = AuditHeader.TableIdentification)
inner join employee on employee.id = EMPGPCERTALLOW.EmployeeId
WHERE  TableName =  'EMPGPCERTALLOW' AND TableIdentification > 0 AND AuditDateTime >= :pChangeSince 
AND (((:pTerm = 1) AND (NOT TerminateDate IS NULL)) OR (TerminateDate IS NULL))
union
SELECT Employee.Id FROM ((AuditHeader)
inner join EMPGPCERT on EMPGPCERT.id = AuditHeader.TableIdentification)
inner join employee on employee.id = EMPGPCERT.EmployeeId
WHERE  TableName =  'EMPGPCERT' AND TableIdentification > 0 AND AuditDateTime >= :pChangeSince 
AND (((:pTerm = 1) AND (NOT TerminateDate IS NULL)) OR (TerminateDate IS NULL))
union
SELECT Employee.Id FROM ((AuditHeader) 
inner join EMPLEAVEPLAN on EMPLEAVEPLAN.id = AuditHeader.TableIdentification)
inner join employee on employee.id = EMPLEAVEPLAN.EmployeeId
WHERE  TableName =  'EMPLEAVEPLAN' AND TableIdentification > 0 AND AuditDateTime >= :pChangeSince 
AND (((:pTerm = 1) AND (NOT TerminateDate IS NULL)) OR (TerminateDate IS NULL))
union
SELECT Employee.Id FROM ((AuditHeader)
inner join EMPEMAIL on EMPEMAIL.id = AuditHeader.TableIdentification)
inner join employee on employee.id = EMPEMAIL.EmployeeId
WHERE  TableName =  'EMPEMAIL' AND TableIdentification > 0 AND AuditDateTime >= :pChangeSince 
AND (((:pTerm = 1) AND (NOT TerminateDate IS NULL)) OR (TerminateDate IS NULL))
union
SELECT Employee.Id FROM ((AuditHeader)
inner join EMPPHONE on EMPPHONE.id = AuditHeader.TableIdentification)
inner join employee on employee.id = EMPPHONE.EmployeeId
WHERE  TableName =  'EMPPHONE' AND TableIdentification > 0 AND AuditDateTime >= :pChangeSince 
AND (((:pTerm = 1) AND (NOT TerminateDate IS NULL)) OR (TerminateDate IS NULL))
union
SELECT Employee.Id FROM ((AuditHeader) 
inner join EMPPOSITION on EMPPOSITION.id = AuditHeader.TableIdentification)
inner join employee on employee.id = EMPPOSITION.EmployeeId
WHERE  TableName =  'EMPPOSITION' AND TableIdentification > 0 AND AuditDateTime >= :pChangeSince 
AND (((:pTerm = 1) AND (NOT TerminateDate IS NULL)) OR (TerminateDate IS NULL))
union
SELECT Employee.Id FROM ((AuditHeader)
inner join EMPSUPER on EMPSUPER.id = AuditHeader.TableIdentification)
inner join employee on employee.id = EMPSUPER.EmployeeId
WHERE  TableName =  'EMPSUPER' AND TableIdentification > 0 AND AuditDateTime >= :pChangeSince 
AND (((:pTerm = 1) AND (NOT TerminateDate IS NULL)) OR (TerminateDate IS NULL))
union
SELECT Employee.Id FROM ((AuditHeader)
inner join EMPUNION on EMPUNION.id = AuditHeader.TableIdentification)
inner join employee on employee.id = EMPUNION.EmployeeId
WHERE  TableName =  'EMPUNION' AND TableIdentification > 0 AND AuditDateTime >= :pChangeSince 
AND (((:pTerm = 1) AND (NOT TerminateDate IS NULL)) OR (TerminateDate IS NULL))
union
SELECT Employee.Id FROM ((AuditHeader)
inner join PAYSLIP on PAYSLIP.id = AuditHeader.TableIdentification)
inner join employee on employee.id = PAYSLIP.EmployeeId
WHERE  TableName =  'PAYSLIP' AND TableIdentification > 0 AND AuditDateTime >= :pChangeSince 
AND (((:pTerm = 1) AND (NOT TerminateDate IS NULL)) OR (TerminateDate IS NULL))
union
SELECT Employee.Id FROM AuditHeader 
inner join employee on employee.id = AuditHeader.TableIdentification
WHERE  TableName =  'EMPLOYEE' AND TableIdentification > 0 AND AuditDateTime >= :pChangeSince 
AND (((:pTerm = 1) AND (NOT TerminateDate IS NULL)) OR (TerminateDate IS NULL))
order by 1")
    .SetParameter("pChangeSince", changedSince.Value)
    .SetParameter("pTerm", iTerm).List();
            }

            var eids = new List<long>();
            foreach (var item in results)
            {
                // Each item must be a boxed Int32. The (int) cast unboxes it and only then widens
                // it to long, so an Id returned as another numeric type would throw
                // InvalidCastException.
                eids.Add(Convert.ToInt64((int)item));
            }

            // Distinct removes repeated Ids before the array is sliced, so one Id cannot take two
            // positions or appear on two pages.
            return eids.Distinct().ToArray();
        }

        /// <summary>
        /// Looks up an employee by exact EmployeeNo and reads only Id, EmployeeNo, LastName and
        /// FirstName into WeEmployeeView. Unlike GetEmployeeDetail, it passes a null or empty
        /// number through unchanged, and its SQL has no branch that matches every employee.
        /// </summary>
        public WeEmployeeView GetEmployee(string empNo)
        {
            var results = _session.CreateSQLQuery(" SELECT Id, EmployeeNo, LastName, FirstName " +
                                                  " FROM Employee WHERE EmployeeNo=:pEmpNo")
                .AddEntity(typeof(WeEmployeeView))
                .SetParameter("pEmpNo", empNo)
                .List<WeEmployeeView>();

            // Returns null when no employee has that number, and the first returned row when
            // several share it.
            return results.FirstOrDefault();
        }
    }
}
