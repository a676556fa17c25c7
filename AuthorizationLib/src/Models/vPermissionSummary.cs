/*
 * Flattened permission row per user with login, resource and action codes, enabled flag and
 * database token; the context keys it on UserId and PermissionId.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class vPermissionSummary
    {
        public int UserId { get; set; }
        public int PermissionId { get; set; }
        public string LoginName { get; set; }
        public string ResourceCode { get; set; }
        public string ActionCode { get; set; }
        public Nullable<bool> Enabled { get; set; }
        public Nullable<System.Guid> DatabaseToken { get; set; }
    }
}
