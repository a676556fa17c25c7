/*
 * Holds the fixed source label and format number used for a WebApi import.
 */
namespace DorriRex
{
    public class ValbedorTransImportParam
    {
        public const string ImportSource = "WebApi Import";
        public const int ImportFormat = 2;
    }
}
