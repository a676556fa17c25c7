/*
 * Holds one login account's settings with no logic: login name and password strings, access dates
 * and counts, links to a person and a user group, and permission flags. Most flags are
 * Nullable<bool>, so null is a third state beside true and false.
 */
namespace DorriRex.Entities
{
    using System;

    public class Users
    {
        public virtual int idUser { get; set; }
        public virtual string LoginName { get; set; }
        public virtual string Password { get; set; }
        public virtual Nullable<System.DateTime> LastPasswordChange { get; set; }
        public virtual Nullable<System.DateTime> LastAccess { get; set; }
        public virtual Nullable<bool> Enabled { get; set; }
        public virtual Nullable<System.DateTime> CreatedDate { get; set; }
        /// <summary>
        /// AccessCount is Nullable&lt;int&gt;, and lifted arithmetic keeps null. AccessCount + 1
        /// with AccessCount null gives null, not 1.
        /// </summary>
        public virtual Nullable<int> AccessCount { get; set; }
        public virtual int PersonID { get; set; }
        public virtual int UserGroupID { get; set; }
        public virtual Nullable<bool> ChangePasswordNextLogin { get; set; }
        public virtual Nullable<bool> AuthoriseOwnLeave { get; set; }
        public virtual Nullable<bool> EditCompanyNews { get; set; }
        public virtual Nullable<bool> Locked { get; set; }
        public virtual string LockedMessage { get; set; }
        public virtual Nullable<bool> IncludeInStaffDirectory { get; set; }
        public virtual Nullable<int> LastSelectedPersonID { get; set; }
        public virtual Nullable<bool> ConfigureTimesheets { get; set; }
        public virtual Nullable<bool> CanViewCosting { get; set; }
        public virtual Nullable<int> iDefaultShiftType { get; set; }
        public virtual Nullable<int> TimesheetWeekCycle { get; set; }
    }
}
