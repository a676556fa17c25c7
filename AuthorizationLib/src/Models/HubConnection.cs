/*
 * Row for one hub connection, tied to a required payroll database and an optional user, with
 * connect and disconnect times.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class HubConnection
    {
        /// <summary>
        /// The key, by the naming convention on Id; HubConnectionId is a plain column, not the key.
        /// </summary>
        public int Id { get; set; }
        public string HubConnectionId { get; set; }
        public int PayrollDatabaseId { get; set; }
        public Nullable<int> UserId { get; set; }
        public bool Connected { get; set; }
        public Nullable<System.DateTime> ConnectDate { get; set; }
        public Nullable<System.DateTime> DisconnectDate { get; set; }
        public string SignalRId { get; set; }
    
        public virtual PayrollDatabase PayrollDatabase { get; set; }
        public virtual User User { get; set; }
    }
}
