/*
 * Declares the SFTP operations callers use: an access test that returns a message, plus remote
 * listing, removal, move and upload that return WinSCP results.
 */
using WinSCP;

namespace RalreNo
{
    public interface IZalsaZoConnect
    {
        string SftpAccessTest();
        RemoteDirectoryInfo getAllFileList(string path);
        RemovalOperationResult removeFiles(string path);
        void moveFile(string sourcePath, string targetPath);
        TransferOperationResult uploadFile(string sourcePath, string targetPath);
    }
}
