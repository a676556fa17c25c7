/*
 * Carries the settings needed to reach two databases, a payroll one and a common one, each with
 * server, database, user and password, plus a payroll database token and an API key.
 */
using System.Runtime.Serialization;

namespace DorriRex
{
    public class ValbedorDbContext
    {
        /// <summary>
        /// Plain auto-properties with no validation; values are stored exactly as given.
        /// </summary>
        [DataMember]
        public string PayrollDatabaseToken { get; set; }
        
        [DataMember]
        public string PayrollServerName { get; set; }

        [DataMember]
        public string PayrollUserName { get; set; }

        [DataMember]
        public string PayrollPassword { get; set; }

        [DataMember]
        public string PayrollDatabaseName { get; set; }

        [DataMember]
        public string CommonServerName { get; set; }

        [DataMember]
        public string CommonDatabaseName { get; set; }

        [DataMember]
        public string CommonUserName { get; set; }

        [DataMember]
        public string CommonPassword { get; set; }

        [DataMember]
        public string ApiKey { get; set; }
    }
}
