/*
 * Key and value pair row, keyed by GlobalConfigId.
 */
namespace AuthorizationLib.Models
{
    public class GlobalConfig
    {
        public int GlobalConfigId { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
