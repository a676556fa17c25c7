/*
 * Reads every row of the PayPeriod table through an NHibernate SQL query and turns each into a
 * PayFrequencyView carrying a display label and the end date of the current pay period. Each row's
 * integer frequency code picks both the label in GetFrequency and the date rule in
 * GetCurrentPeriodEndDate. Codes 0–2 step forward from a stored period end in fixed blocks of days
 * via GetWeeksPed. Codes 3 and 5 work from the day-of-month of the stored dates, and code 4 uses
 * GetLastDateOfMonth. Every "current" date is measured against the UTC clock at the moment of the
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using WebApiViewModels.ViewModels;

namespace EvlaVo.Managers
{
    public class WePayFrequencyManager
    {
        /// <summary>
        /// Supplied by the caller; the manager only runs a read query through it.
        /// </summary>
        private readonly ISession _session;

        public WePayFrequencyManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Get a list of the pay frequencies that are setup
        /// </summary>
        /// <returns></returns>
        public List<PayFrequencyView> GetPayFreqList()
        {
            //get pay periods - frequencies
            var rowsGetter = _session.CreateSQLQuery("SELECT Description, Frequency, PPE, PPE2, PPE2IsLastDayOfMonth FROM PayPeriod");

            // Each row comes back as an object array in the SELECT's column order, which the index
            // reads below depend on: 0 Description, 1 Frequency, 2 PPE, 3 PPE2, 4
            // PPE2IsLastDayOfMonth.
            var rows = rowsGetter.List();

            // An empty table returns null rather than an empty list, so callers must check for
            // null.
            if (rows.Count > 0)
            {
                var details = new List<PayFrequencyView>();

                foreach (object[] row in rows)
                {
                    var payPeriod = new PayFrequencyView();

                    var o = row[0];
                    if (o != null)
                    {
                        // The description text serves as both the code and the description.
                        payPeriod.Code = (string) o;
                        payPeriod.Description = (string) o;
                    }

                    var frequency = -1;
                    // A null PPE or PPE2 column leaves its date null, and a null flag counts as
                    // false.
                    DateTime? ppe = null;
                    DateTime? ppe2 = null;
                    var ppe2IsLastDayOfMonth = false;

                    o = row[1];
                    int? intvalue = Convert.ToInt32(o);
                    if (intvalue.HasValue)
                        frequency = intvalue.Value;

                    o = row[2];
                    if (o != null) //yes the property is called "PPE"
                        ppe = (DateTime?)o;
                    o = row[3];
                    if (o != null)
                        ppe2 = (DateTime?)o;
                    o = row[4];
                    if (o != null)
                        ppe2IsLastDayOfMonth = (bool)o;

                    // The same integer code drives both the label and the end-date rule, so the
                    // two stay in step.
                    payPeriod.Frequency = GetFrequency(frequency);
                    payPeriod.CurrentPeriodEnd = GetCurrentPeriodEndDate(frequency, ppe, ppe2, ppe2IsLastDayOfMonth);

                    details.Add(payPeriod);
                }

                return details;
            }

            return null;
        }

        public string GetFrequency(int frequency)
        {
            var result = string.Empty;

            switch (frequency)
            {
                case 0:
                    result = "Weekly";
                    break;
                case 1:
                    result = "Fortnightly";
                    break;
                case 2:
                    result = "Four weekly";
                    break;
                case 3:
                    result = "Monthly"; //payroll code = "Monthly"
                    break;
                case 4:
                    result = "Calendar Month";
                    break;
                case 5:
                    result = "Bi Monthly";
                    break;
                // Any code outside 0–5 yields an empty string.
                default:
                    break;
            }

            return result;
        }

        public DateTime? GetCurrentPeriodEndDate(int frequency, DateTime? pPe, DateTime? pPe2, bool pPe2IsLastDayOfMonth)
        {
            // Weekly-based periods are 1, 2 or 4 multiples of this length.
            var appLen = 7; //app wide standard week length

            DateTime? result = null;

            // Unknown codes, and codes 0–3 and 5 with no PPE, return null.
            switch (frequency)
            {
                    case 0: //Weekly
                    if (pPe != null)
                    {
                        result = GetWeeksPed(pPe, appLen);
                    }
                    break;
                    case 1: //Fortnightly
                    if (pPe != null)
                    {
                        result = GetWeeksPed(pPe, appLen * 2);
                    }
                    break;
                    case 2: //Four weekly
                    if (pPe != null)
                    {
                        result = GetWeeksPed(pPe, appLen*4);
                    }
                    break;
                    case 3: //Monthly
                    if (pPe != null)
                    {
                        // Example: PPE day 31, today 15 Feb in a non-leap year; 15 is not past 31,
                        // so the month stays February and the day is clamped to 28.
                        var currDay = DateTime.UtcNow.Day;
                        var currMonth = DateTime.UtcNow.Month;
                        var currYear = DateTime.UtcNow.Year;
                        var pe = pPe.Value;
                        var peDay = pe.Day;

                        if (currDay > peDay)
                        {
                            currMonth += 1;
                        }

                        // Moving past December rolls into January of the next year, e.g. today 20
                        // Dec with PPE day 10 gives 10 Jan.
                        if (currMonth > 12)
                        {
                            currMonth = 1;
                            currYear += 1;
                        }
                        // Math.Min keeps a day like 31 valid in shorter months.
                        result = new DateTime(currYear, currMonth, Math.Min(peDay, DateTime.DaysInMonth(currYear, currMonth)));
                    }
                    break;
                    case 4: //Calendar Month
                    // Calendar Month ignores the stored dates and always ends on the last day of
                    // the current month.
                    result = GetLastDateOfMonth();
                    break;
                    case 5: //BiMonthly
                    if (pPe != null)
                    {
                        var pe = pPe.Value;
                        var peDay = pe.Day;
                        var currDay = DateTime.UtcNow.Day;
                        var currMonth = DateTime.UtcNow.Month;
                        var currYear = DateTime.UtcNow.Year;

                        // Example: PPE day 15, PPE2 day 30. Today the 10th gives the 15th of this
                        // month; today the 20th gives the 30th; today the 31st rolls to the 15th
                        // of next month.
                        if (currDay <= peDay)
                        {
                            result = new DateTime(currYear, currMonth, peDay);
                        }
                        else
                        {
                            if (currDay > pe.Day)
                            {
                                // When this flag is set, the second period ends on the last day of
                                // the month and PPE2 is not read.
                                if (pPe2IsLastDayOfMonth)
                                {
                                    result = GetLastDateOfMonth();
                                }
                                else
                                {
                                    if (pPe2 != null)
                                    {
                                        var peDay2 = pPe2.Value.Day;

                                        if (currDay <= peDay2)
                                        {
                                            // Clamped so a PPE2 day beyond the month's length
                                            // falls on its last day.
                                            result = new DateTime(currYear, currMonth, Math.Min(peDay2, DateTime.DaysInMonth(currYear, currMonth)));
                                        }
                                        else
                                        {
                                            currMonth += 1;

                                            if (currMonth > 12)
                                            {
                                                currMonth = 1;
                                                currYear += 1;
                                            }
                                            result = new DateTime(currYear, currMonth, peDay);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                    default:
                    break;
            }


            return result;
        }

        /// <summary>
        /// The optional flag is not read by this method.
        /// </summary>
        public DateTime? GetWeeksPed(DateTime? firstPeriodEnd, int appLen, bool pPe2IsLastDayOfMonth = false)
        {
            DateTime? result = null;

            if (firstPeriodEnd != null)
            {
                // Example: first end 2 Jan, today 20 Jan, length 7: 18 days gives 2 whole cycles
                // and 4 spare days, so cycles becomes 3 and the result is 23 Jan.
                var totalDays = (int)Math.Truncate((DateTime.UtcNow.Date - firstPeriodEnd.Value.Date).TotalDays);
                var cycles = totalDays / appLen;
                var remainderDays = totalDays % appLen;
                // With no spare days today itself is a period end, e.g. today 16 Jan in the
                // example above returns 16 Jan.
                if (remainderDays > 0)
                {
                    cycles += 1;
                }
                result = firstPeriodEnd.Value.AddDays(cycles * appLen);
            }

            return result;
        }

        public DateTime GetLastDateOfMonth()
        {
            // Going to the first of next month and back one day gives the month's true last day,
            // e.g. 29 Feb in a leap year.
            var firstOfThisMonth = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);

            return firstOfThisMonth.AddMonths(1).AddDays(-1);
        }

    }
}
