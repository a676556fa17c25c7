/*
 * Builds leave-balance rows for a payroll web API by running raw SQL through a shared NHibernate
 * session and mapping the results onto view-model entities. GetWeLeaveEmployees lists the
 * employees who have leave records. GetWeEmpLeaveBalances builds one forecast row per leave type
 * for a given employee number. It runs two grouped balance queries and uses the first only to
 * label and filter the second. It then adds unprocessed planned and staged hours to each kept row,
 * and fills the long service entitlement date and daily accrual rate through WeLeaveTypeHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.FenteVikPayrollViewModels;
using EvlaVo.Utils;

namespace EvlaVo.Managers
{
    public class WeEmpLeaveBalancesManager
    {
        /// <summary>
        /// This is the caller's session, and every query below runs on it; this class never opens,
        /// flushes or disposes it.
        /// </summary>
        private readonly ISession _session;
        public WeEmpLeaveBalancesManager(ISession session)
        {
            _session = session;
        }

        public List<WeEmployeeBasicView> GetWeLeaveEmployees()
        {
            try
            {
                // The inner join means only employees who have at least one empleave row appear.
                // Grouping on the four selected columns collapses their many leave rows into one
                // row per employee.
                const string sql1 = @"select EmployeeId,  EmployeeNo , LastName , FirstName from  (     (         empleave     )     inner join employee on employee.id = empleave.employeeid  )  group by  EmployeeId, EmployeeNo, LastName, FirstName ";
                IList<WeEmployeeBasicView> list = this._session.CreateSQLQuery(sql1).AddEntity(typeof(WeEmployeeBasicView)).List<WeEmployeeBasicView>();
                return (list == null) ? null : list.ToList();
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                throw;
            }
        }
         
       
        /// <summary>
        /// Returns the rows of the second (long) query, after they have been relabelled, filtered
        /// and enriched with data from the first query and from later per-row queries. If the
        /// employee number matches nothing, the result is an empty list.
        /// </summary>
        public List<EmployeeLeaveForecastView> GetWeEmpLeaveBalances(string EmpCode)
        {
            try
            {
                // This first query is read below only for LeaveType, LeaveCode, DefTakenDays and
                // DaysPerWeek. Both DefTakenDays and DaysPerWeek carry the leave type id, and
                // leave type 2 is excluded. Ids 1, 3 and 4 get fixed names; any other type becomes
                // UserDefinedLeave when its summed award rate is positive or the make-up flag is
                // set, and OtherLeave otherwise. DailyAccrualHoursRate depends on calculationtype:
                // with a Rate of 73, type 2 gives 73/365 = 0.2, type 4 gives 73, and type 5 gives
                // 73*12/365 = 2.4.
                IList<EmployeeLeaveForecastView> list = this._session.CreateSQLQuery(@"select 
		                        max(EmpLeave.Id) as idEmployeeLeave, employee.EmployeeNo as empCode, FirstName, LastName as Surname,  iif(IsNull(TerminateDate), 0, 1) as Terminated, TerminateDate as TerminationDate,  
		                        iif(leavetype.id = 1, 'AnnualLeave', iif(leavetype.id = 3, 'SickLeave', iif(leavetype.id = 4, 'LongServiceLeave', iif(sum(awh.Rate) > 0 or aw1.MakeUpHoursAddToThisLeave, 'UserDefinedLeave', 'OtherLeave')))) as LeaveType, iif(leavetype.id > 4, LeaveType.Type, '') as LeaveCode,  
		                        iif(employee.NormalDayHoursUseAward = true, todays_awards.NormalDayHours * 24, employee.NormalDayHours * 24) as HoursPerDay,  
	                            
								sum((empleave.Accrued) + (empleave.Adjustment) - (empleave.Taken + empleave.Surrendered)) * 24 AS PostEntHours,
		                        sum((empleave.Accrued) + (empleave.Adjustment) - (empleave.Taken + empleave.Surrendered)) * 24 as CurrentAccrualHours,		                            
		                        iif(HoursPerDay > 0, CurrentAccrualHours / HoursPerDay, 0 ) as CurrentAccrualDays,
		
		                        max(fromDate) as PostEntDate,  
		                        iif(HoursPerDay > 0, PostEntHours / HoursPerDay, 0) as PostEntDays, 

		                        null as PostProDate,  
		                        sum(Accrued) * 24 as PostProHours,  
		                        0 as PostProDays,  

		                        Date() as CurrentAccrualDate,  
		                        0 as YTDLoading, 
		                        sum(Adjustment) * 24 as PreEntHours,  
		                        0 as PreEntDays,  
		                        Sum(empleave.Taken * 24) AS TakenHours,
								Sum(empleave.Surrendered * 24) AS Pre78EntHours,  
		                        false as SuspendEnt,  
		                        false as FirstEntPeriod,   
		                        awh.DaysEmployed as Pre78EntDays,  
		                        false as [Grant],  
		                        1 as NonEntMonths,  
		                        null as SuspendFrom,  
		                        null as SuspendTo,  
		                        false as NonEntMet,  
		                        0 as CostCode,  
		                        null as DefPostEntDate, 
		                        0 as DefPostEntHours, 
		                        0 as DefPostEntDays, 
		                        null as DefPostProDate,
		                        0 as DefPostProHours, 
		                        0 as DefPostProDays, 	                        
		                        max(fromDate) as EntitlementDate, 
		                        max(fromDate) as ProrataDate, 
                                null as DefTakenDate, 
	                            0 AS DefTakenHours,
		                        LeaveType.Id as DefTakenDays,
		                        MAX(LeaveType.Id) as DaysPerWeek,			                           
		                        iif (awh.calculationtype = 2, awh.Rate / 365, iif (awh.calculationtype = 4, awh.Rate, iif (awh.calculationtype = 5, (awh.Rate * 12 / 365), 0))) as DailyAccrualHoursRate,    
		                        Date() as LatestBalanceDate,                                        
		                        0 as UnprocessedHours,
		                        0 as UnprocessedDays
                        from   
		                        (
			                        (
				                        (
					                        (  
						                        (  
							                        empleave  
						                        )  
						                        inner join employee on employee.id = empleave.employeeid  
					                        )  
					                        inner join leavetype on leavetype.id = empleave.leavetypeid  
				                        )
				                        inner join todays_awards on todays_awards.awardkey = employee.awardkey
			                        )
			                        inner join awardleave aw1 on aw1.awardid = todays_awards.id and aw1.leavetypeId = leavetype.id
		                        )
		                        inner join awardleavehours awh on awh.awardleaveid = aw1.id 
                        where employee.EmployeeNo = :pEmpCode  and   leavetype.id <> 2
                        group by  employee.id, employee.EmployeeNo, FirstName, LastName, TerminateDate, LeaveType.Id, LeaveType.Type, LeaveType.Description, aw1.parentid, awh.calculationtype, awh.Rate,
		                        employee.NormalDayHoursUseAward, todays_awards.NormalDayHours, employee.NormalDayHours,aw1.MakeUpHoursAddToThisLeave,awh.DaysEmployed").AddEntity(typeof(EmployeeLeaveForecastView)).SetParameter("pEmpCode", EmpCode).List<EmployeeLeaveForecastView>();
                // The long query has the same joins and balance columns as the first query but
                // different grouping. Its HAVING clause keeps only types 1, 3 and 4 and those with
                // a positive summed rate or the make-up flag. The balance is (Accrued + Adjustment
                // - Taken - Surrendered) * 24. For example, 10 + 0.5 - 3 - 0.5 = 7 gives 168
                // PostEntHours, and with HoursPerDay 7.2 that is 23.33 PostEntDays. DefTakenDays
                // and DaysPerWeek again carry the leave type id.
                IList<EmployeeLeaveForecastView> listLong = this._session.CreateSQLQuery(@"select 
	                                max(EmpLeave.Id) as idEmployeeLeave, 
	                                employee.EmployeeNo as empCode, 
	                                FirstName, 
	                                LastName as Surname,  
	                                iif(IsNull(TerminateDate), 0, 1) as Terminated, TerminateDate as TerminationDate,  
	                                iif(leavetype.id = 1, 'AnnualLeave', iif(leavetype.id = 3, 'SickLeave', iif(leavetype.id = 4, 'LongServiceLeave', iif(sum(awh.Rate) > 0 or AWL.MakeUpHoursAddToThisLeave, 'UserDefinedLeave', 'OtherLeave')))) as LeaveType, 
	                                iif(leavetype.id > 4, LeaveType.Type, '') as LeaveCode,  
	                                iif(employee.NormalDayHoursUseAward = true, todays_awards.NormalDayHours * 24, employee.NormalDayHours * 24) as HoursPerDay,  
	                                sum((empleave.Accrued) + (empleave.Adjustment) - (empleave.Taken + empleave.Surrendered)) * 24 AS PostEntHours,
	                                sum((empleave.Accrued) + (empleave.Adjustment) - (empleave.Taken + empleave.Surrendered)) * 24 as CurrentAccrualHours,		                            
	                                iif(HoursPerDay > 0, CurrentAccrualHours / HoursPerDay, 0 ) as CurrentAccrualDays,								
	                                
	                                max(fromDate) as PostEntDate, 						
	                                iif(HoursPerDay > 0, PostEntHours / HoursPerDay, 0) as PostEntDays, 
			                                
	                                null as PostProDate,  
	                                sum(Accrued) * 24 as PostProHours,  
	                                0 as PostProDays,  
	                                Date() as CurrentAccrualDate, 					
	                                0 as YTDLoading, 		
	                                sum(Adjustment) * 24 as PreEntHours,  
	                                0 as PreEntDays,  
	                                Sum(empleave.Taken * 24) AS TakenHours,  
	                                Sum(empleave.Surrendered * 24) AS Pre78EntHours,  
	                                false as SuspendEnt,  
	                                false as FirstEntPeriod,  
	                                 
	                                0 as Pre78EntDays,  
	                                false as [Grant],  
	                                0 as NonEntMonths,  
	                                null as SuspendFrom,  
	                                null as SuspendTo,  
	                                false as NonEntMet,  
	                                0 as CostCode,  
	                                LeaveType.Id as DefTakenDays,  
	                                max(fromDate) as EntitlementDate, 
	                                max(fromDate) as ProrataDate, 
	                                null as DefPostEntDate, 
	                                0 as DefPostEntHours, 
	                                0 as DefPostEntDays, 
	                                null as DefPostProDate,
	                                0 as DefPostProHours, 
	                                0 as DefPostProDays, 
	                                null as DefTakenDate, 
	                                0 AS DefTakenHours,
	                                LeaveType.Id as DaysPerWeek,
	                                Date() as LatestBalanceDate,
	                                0 as DailyAccrualHoursRate,
	                                0 as UnprocessedHours,
	                                0 as UnprocessedDays
                                from   
	                                (((((empleave  
		                                inner join employee on employee.id = empleave.employeeid )  
		                                inner join todays_awards on todays_awards.awardkey = employee.awardkey)
		                                inner join leavetype on leavetype.id = empleave.leavetypeid)
		                                INNER JOIN awardleave AS AWL ON AWL.AwardId = todays_awards.Id and AWL.LeavetypeId = leavetype.Id)
		                                INNER JOIN awardleavehours awh on awh.awardleaveid = AWL.id)
                                where employee.EmployeeNo = :pEmpCode and leavetype.id <> 2
                                group by employee.id, EmployeeNo, FirstName, LastName, TerminateDate, LeaveType.Id, LeaveType.Type, LeaveType.Description,
		                                employee.NormalDayHoursUseAward, todays_awards.NormalDayHours, employee.NormalDayHours,awh.rate, awl.MakeUpHoursAddToThisLeave		
                                having  leaveType.id in (1,3,4) or (sum(awh.Rate) > 0 or AWL.MakeUpHoursAddToThisLeave)").AddEntity(typeof(EmployeeLeaveForecastView)).SetParameter("pEmpCode", EmpCode).List<EmployeeLeaveForecastView>();

                // The loop walks backwards so that RemoveAt(i - 1) only shifts rows that have
                // already been visited.
                for (var i = listLong.Count; i > 0; i--)
                {
                    var r = listLong[i - 1];
                    // This sums the hours of leave plans with Status 1 whose PaymentPPE has no
                    // payslip for the employee. It runs before DefTakenDays is reset to 0 further
                    // down, because it needs the leave type id that field still carries. With no
                    // matching plans the list is empty.
                    var unp = this._session.CreateSQLQuery(@"select Sum(EmpLeavePlan.Hours* 24) as UnprocessedHours from
            (
                (
	                employee

                )
                inner join EmpLeavePlan on EmpLeavePlan.EmployeeId = employee.Id
            )
            where
                EmpLeavePlan.Status = 1 and employee.EmployeeNo = :pEmpCode and EmpLeavePlan.LeaveTypeId = :pLeaveTypeId
                and EmpLeavePlan.PaymentPPE not in (select PeriodEnding from Payslip where EmployeeId = employee.Id)
            group by employee.id").AddScalar("UnprocessedHours", NHibernate.NHibernateUtil.Double).SetParameter("pEmpCode", EmpCode).SetParameter("pLeaveTypeId", r.DefTakenDays).List();
                    // This adds the hours of staged leave plans not yet marked Processed, for the
                    // same employee and leave type. It runs even for rows that are removed below.
                    var unpstaged = this._session.CreateSQLQuery(@"select Sum(StagedLeavePlan.Hours * 24) as UnprocessedHours from 
             (
	            (
		            employee
	            )
	            inner join StagedLeavePlan on StagedLeavePlan.EmployeeId = employee.Id 
            )
            where 
            StagedLeavePlan.Processed = false and employee.EmployeeNo = :pEmpCode and StagedLeavePlan.LeaveTypeId = :pLeaveTypeId
            group by employee.id").AddScalar("UnprocessedHours", NHibernate.NHibernateUtil.Double).SetParameter("pEmpCode", EmpCode).SetParameter("pLeaveTypeId", r.DefTakenDays).List();
                    var baseLeaveTypeId = r.DefTakenDays;
                    // A long-query row is matched to the first-query row with the same leave type
                    // id.
                    var typ = list.FirstOrDefault(s => s.DefTakenDays == baseLeaveTypeId);
                    var removed = false;
                    if (typ == null)
                    {
                        // If no first-query row has this leave type, the row is dropped only when
                        // its balance is exactly zero; a non-zero balance keeps the row under its
                        // long-query label.
                        if (r.PostEntHours == 0)
                        {
                            listLong.RemoveAt(i - 1);
                            removed = true;
                        }
                    }
                    else
                    {
                        // With a match, the label and code from the first query replace the ones
                        // the long query computed.
                        r.LeaveType = typ.LeaveType;
                        r.LeaveCode = typ.LeaveCode;
                        // The row is dropped when the matched row's DaysPerWeek differs from this
                        // row's leave type id.
                        if (typ.DaysPerWeek != baseLeaveTypeId)
                        {
                            listLong.RemoveAt(i - 1);
                            removed = true;
                        }
                    }

                    if (!removed)
                    {
                        // The rounding keeps four decimals; a null HoursPerDay stays null.
                        r.HoursPerDay = r.HoursPerDay == null ? (double?)null : Math.Round((double)r.HoursPerDay, 4);
                        // These two fields only carried the leave type id for the matching above,
                        // so they are zeroed before the row is returned.
                        r.DefTakenDays = 0;
                        r.DaysPerWeek = 0;
                        // The planned hours replace the query's 0, and staged hours are then added
                        // on top. For example, 7.6 planned plus 15.2 staged gives 22.8 hours.
                        if (unp.Count > 0) r.UnprocessedHours = Math.Round((double)unp[0], 4);
                        if (unpstaged.Count > 0) r.UnprocessedHours = r.UnprocessedHours + Math.Round((double)unpstaged[0], 4);
                        // Days are the unprocessed hours divided by the rounded HoursPerDay. For
                        // example, 22.8 / 7.6 = 3 days; a null HoursPerDay gives null days.
                        r.UnprocessedDays = r.HoursPerDay == null ? (double?)null : Math.Round((double)r.UnprocessedHours / (double)r.HoursPerDay, 4);
                    }
                }


                // Only the first row labelled LongServiceLeave receives the entitlement-date and
                // accrual-rate handling below.
                EmployeeLeaveForecastView longRow =  listLong.Where(l => l.LeaveType == "LongServiceLeave").FirstOrDefault();
                if(longRow != null)
                {
                    // The long query selects DefTakenHours as 0, so this branch runs unless that
                    // value has been changed in between.
                    if(longRow.DefTakenHours <= 0)
                    {
                        // This fetches the employee's employment and award dates with the award's
                        // entitlement period, unit and calculation date for leave type 4. Only the
                        // first row is used, and it is null when nothing matches.
                        WeEmpLslEntitledDateView weEmpLslEntitledDateView = _session.CreateSQLQuery(@"SELECT 
	            E.Id,
	            E.EmployeeNo, 
	            E.EmploymentDate, 
                E.AwardDate,
	            EL.LeaveTypeId, 
	            AL.EntitlementPeriod, 
	            AL.EntitlementUnit,
	            AL.EntitlementCalcDate
            FROM 
	            ((AwardLeave AS AL
		            INNER JOIN Todays_Awards TA ON AL.AwardId = TA.Id) 
		            INNER JOIN (EmpLeave AS EL
						            INNER JOIN Employee AS E ON EL.EmployeeId = E.Id) 
				            ON AL.LeaveTypeId = EL.LeaveTypeId) 
		            INNER JOIN Award AS A ON A.Id = TA.Id AND A.AwardKey = TA.AwardKey AND A.Id = AL.AwardId AND E.AwardKey = A.AwardKey
            WHERE 
	            E.EmployeeNo=:empNo AND EL.LeaveTypeId=4;                                                    
            ").AddEntity(typeof(WeEmpLslEntitledDateView)).SetParameter("empNo", EmpCode).List<WeEmpLslEntitledDateView>().FirstOrDefault();

                        // Whatever the helper returns, null included, overwrites the PostProDate
                        // selected by the long query.
                        longRow.PostProDate = WeLeaveTypeHelper.GetEntitlementDate(weEmpLslEntitledDateView);
                    }                                        
                }
                // Clear evicts every entity the session holds, so the view rows edited above are
                // detached and no longer tracked. The next query then builds fresh instances.
                _session.Clear();
                // Fetches one row per award leave-hours entry for the employee's current award and
                // leave type 4, with the calculation type, rate and days employed that each entry
                // holds.
                var accRates = this._session.CreateSQLQuery(@"SELECT 
                ALH.Id,
                E.EmployeeNo, 
                E.EmploymentDate, 
                E.AwardDate,
                TA.AwardKey, 
                ALH.DaysEmployed, 
                ALH.CalculationType, 
                ALH.Rate, 
                AL.LeaveTypeId, 	           
                AL.EntitlementCalcDate
            FROM (AwardLeave AS AL 
                INNER JOIN (Employee AS E 
                INNER JOIN Todays_Awards AS TA ON E.AwardKey = TA.AwardKey) ON AL.AwardId = TA.Id) 
                INNER JOIN AwardLeaveHours AS ALH ON AL.Id = ALH.AwardLeaveId
            WHERE ((E.EmployeeNo=:empNo) AND ((AL.LeaveTypeId)=4))").AddEntity(typeof(WeLslAccrualRateView)).SetParameter("empNo", EmpCode).List<WeLslAccrualRateView>();
                // The helper's rate is applied only when the award has more than one leave-hours
                // entry and a long service row exists.
                if (accRates.ToList().Count > 1 && longRow != null)
                {
                    // DailyAccrualHoursRate is selected as 0 in the long query, so this condition
                    // is true unless the value was set elsewhere.
                    if(longRow.DailyAccrualHoursRate == 0)
                        longRow.DailyAccrualHoursRate = WeLeaveTypeHelper.GetDailyAccrualRate(accRates);
                }
                    

                // ToList returns a new list holding the surviving rows.
                return listLong.ToList();
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                throw;
            }
        }

    }
}
