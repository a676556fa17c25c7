// Stand-in for the WinSCP .NET library (not served by any registry): how a file is sent.
// Written from what RalreNo sets.
namespace WinSCP
{
    public enum TransferMode
    {
        // Bytes go as they are.
        Binary
    }

    public enum OverwriteMode
    {
        // A file of the same name at the target is replaced.
        Overwrite
    }

    public class TransferOptions
    {
        public TransferMode TransferMode { get; set; } = TransferMode.Binary;
        // Null keeps the permissions the server gives a new file; no caller sets any other.
        public object FilePermissions { get; set; }
        public OverwriteMode OverwriteMode { get; set; } = OverwriteMode.Overwrite;
        // True gives the copy the source's last write time.
        public bool PreserveTimestamp { get; set; } = true;
    }
}
