/*
 * Wraps OleDb access to a database file. It can check that the file opens, build connections from
 * ConfigurationHelper's connection string, and run queries into DataTables. Outcomes come back as
 * status enums rather than exceptions. Failures are appended to a log file named relative to the
 * current directory. FillDataTable opens and closes the connection it is given, so callers hand it
 * a closed connection. A separate class holds payroll database identifiers as plain strings.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using EvlaVo.Utils;

namespace EvlaVo
{
    public class FenteVikConnectDB
    {
        // constructor
        public FenteVikConnectDB()
        {
        }

        // public functions
        public WEConnectionStatus TryOpenDBConnection(string DBFileName)
        {
            OleDbConnection con = GetDBConnection(DBFileName);

            // A missing file gets its own status, separate from a file that exists but will not
            // open.
            if (!File.Exists(DBFileName))
            {
                return WEConnectionStatus.wecsFileMissing;
            }

            try
            {
                // Opening and then closing straight away only proves the connection works, and no
                // connection is left open.
                con.Open();
                con.Close();

                return WEConnectionStatus.wecsSuccess;
            }
            catch (Exception ex)
            { 
                LogError("Error TryOpenDBConnection: " + ex.ToString());
                return WEConnectionStatus.wecsInvalidDB;
            }
        }

        public OleDbConnection GetDBConnection(string DBFileName)
        {
            return new OleDbConnection(ConfigurationHelper.GetConnectionString(DBFileName));
        }

        public WESQLStatus FillDataTable(OleDbConnection con, string SqlString, out DataTable returntable)
        {
            returntable = new DataTable();
            // A null parameter list makes the overload run the command text with no parameters.
            return FillDataTable(con, SqlString, null, out returntable);
        }

        public WESQLStatus FillDataTable(OleDbConnection con, string SqlString, OleDbParameter[] paramlist, out DataTable returntable)
        {
            returntable = new DataTable();

            try
            {
                // If opening fails, the method returns before the try/finally block, so Close is
                // not attempted.
                con.Open();
            }
            catch (Exception ex)
            {
                LogError("Error FillDataTable, opening DB: " + ex.ToString());
                return WESQLStatus.wessConnectionFailed;
            }

            try
            {
                var dcmd = con.CreateCommand();
                dcmd.CommandText = SqlString;

                if (paramlist != null)
                {
                    dcmd.Parameters.AddRange(paramlist);
                }

                OleDbDataAdapter DataAdapter = new OleDbDataAdapter(dcmd);
                DataAdapter.Fill(returntable);

                // An empty result is reported as wessNoData rather than success, so callers can
                // tell it apart without counting rows.
                if (returntable.Rows.Count == 0)
                {
                    return WESQLStatus.wessNoData;
                }

                return WESQLStatus.wessSuccess;
            }
            catch (Exception ex)
            {
                LogError("Error FillDataTable, running SQL: " + ex.ToString());
                return WESQLStatus.wessSqlError;
            }
            finally
            {
                // The connection is closed on success, on empty results and on SQL errors alike.
                con.Close();
            }
        }

        private void LogError(string ErrorMsg)
        {
            // AppendAllText creates the file if it is absent and appends the message as given.
            File.AppendAllText("DBConnectionLog.txt", ErrorMsg);
        }
    }

    /// <summary>
    /// Holds four payroll database strings with no logic that links or checks them.
    /// </summary>
    public class FenteVikDbContext
    {
        public string WePayrollDbCuid { get; set; }

        public string WePayrollDbLocation { get; set; }

        public string WePayrollDbName { get; set; }

        public string WePayrollDbFullName { get; set; }
    }
}
