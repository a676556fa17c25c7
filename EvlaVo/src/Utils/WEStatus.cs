namespace EvlaVo.Utils
{
    /// <summary>
    /// Result of FenteVikConnectDB.TryOpenDBConnection.
    /// </summary>
    public enum WEConnectionStatus
    {
        wecsSuccess,
        wecsFileMissing,
        wecsInvalidDB
    }

    /// <summary>
    /// Result of FenteVikConnectDB.FillDataTable.
    /// </summary>
    public enum WESQLStatus
    {
        wessSuccess,
        wessNoData,
        wessConnectionFailed,
        wessSqlError
    }
}
