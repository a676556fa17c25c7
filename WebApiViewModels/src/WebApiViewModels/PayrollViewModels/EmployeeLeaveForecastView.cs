/*
 * Carries one employee's figures for one LeaveCode as a flat row of names and nullable dates,
 * hours and days. [DataContract] makes serialisers that honour data contracts, such as
 * DataContractSerializer and Json.NET, include only [DataMember] properties, so idEmployeeLeave is
 * left out of their output. The figures come in named groups: PostEnt, PostPro, CurrentAccrual,
 * PreEnt, Pre78Ent and the Def groups. Each group is given in both hours and days, and most also
 * have a date.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace WebApiViewModels.PayrollViewModels
{
    [DataContract]
    public class EmployeeLeaveForecastView
    {
        /// <summary>
        /// Has no [DataMember], so it is set and read only in code and never appears in
        /// contract-based serialised output.
        /// </summary>
        public virtual int idEmployeeLeave { get; set; }
        [DataMember]
        public virtual string EmpCode { get; set; }
        [DataMember]
        public virtual string FirstName { get; set; }
        [DataMember]
        public virtual string Surname { get; set; }
        [DataMember]
        public virtual string LeaveType { get; set; }
        [DataMember]
        public virtual string LeaveCode { get; set; }
        [DataMember]
        public virtual System.Nullable<System.DateTime> PostEntDate { get; set; }
        /// <summary>
        /// Every numeric field is a nullable double, so null means no value was supplied, which is
        /// different from 0 hours.
        /// </summary>
        [DataMember]
        public virtual System.Nullable<double> PostEntHours { get; set; }
        [DataMember]
        public virtual System.Nullable<double> PostEntDays { get; set; }
        [DataMember]
        public virtual System.Nullable<System.DateTime> PostProDate { get; set; }
        [DataMember]
        public virtual System.Nullable<double> PostProHours { get; set; }
        [DataMember]
        public virtual System.Nullable<double> PostProDays { get; set; }
        [DataMember]
        public virtual System.Nullable<System.DateTime> CurrentAccrualDate { get; set; }
        [DataMember]
        public virtual System.Nullable<double> CurrentAccrualHours { get; set; }
        [DataMember]
        public virtual System.Nullable<double> CurrentAccrualDays { get; set; }
        [DataMember]
        public virtual System.Nullable<double> PreEntHours { get; set; }
        [DataMember]
        public virtual System.Nullable<double> PreEntDays { get; set; }
        [DataMember]
        public virtual System.Nullable<double> Pre78EntHours { get; set; }
        [DataMember]
        public virtual System.Nullable<double> Pre78EntDays { get; set; }
        /// <summary>
        /// HoursPerDay and DaysPerWeek sit next to the hours and days figures, but nothing in this
        /// class derives one from the other. Each hours and days pair must therefore be filled
        /// consistently by whoever produces the row.
        /// </summary>
        [DataMember]
        public virtual System.Nullable<double> HoursPerDay { get; set; }
        [DataMember]
        public virtual System.Nullable<double> DaysPerWeek { get; set; }
        [DataMember]
        public virtual System.Nullable<bool> FirstEntPeriod { get; set; }
        /// <summary>
        /// The Def groups are separate properties from PostEnt, PostPro and the taken figures
        /// above; they are not filled from them and can hold different values.
        /// </summary>
        [DataMember]
        public virtual System.Nullable<System.DateTime> DefPostEntDate { get; set; }
        [DataMember]
        public virtual System.Nullable<double> DefPostEntHours { get; set; }
        [DataMember]
        public virtual System.Nullable<double> DefPostEntDays { get; set; }
        [DataMember]
        public virtual System.Nullable<System.DateTime> DefPostProDate { get; set; }
        [DataMember]
        public virtual System.Nullable<double> DefPostProHours { get; set; }
        [DataMember]
        public virtual System.Nullable<double> DefPostProDays { get; set; }
        [DataMember]
        public virtual System.Nullable<System.DateTime> DefTakenDate { get; set; }
        [DataMember]
        public virtual System.Nullable<double> DefTakenHours { get; set; }
        [DataMember]
        public virtual System.Nullable<double> DefTakenDays { get; set; }
        [DataMember]
        public virtual System.Nullable<System.DateTime> LatestBalanceDate { get; set; }
        [DataMember]
        public virtual System.Nullable<double> DailyAccrualHoursRate { get; set; }
        [DataMember]
        public virtual System.Nullable<double> UnprocessedHours { get; set; }
        [DataMember]
        public virtual System.Nullable<double> UnprocessedDays { get; set; }
        [DataMember]
        public virtual System.Nullable<double> TakenHours { get; set; }
    }
}
