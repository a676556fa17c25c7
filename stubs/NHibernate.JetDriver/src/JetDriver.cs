// Stand-in for NHibernate.JetDriver (not served by any registry): the driver that runs
// NHibernate's commands on an Access file through System.Data.OleDb (Jet OLE DB provider,
// Windows only).
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using NHibernate.Driver;
using NHibernate.SqlTypes;

namespace NHibernate.JetDriver
{
    /// <summary>
    /// OLE DB driver for Jet: positional parameters, one statement per command, and date
    /// parameters sent as OLE DB dates, since Jet rejects a timestamp that carries fractions of
    /// a second.
    /// </summary>
    public class JetDriver : OleDbDriver
    {
        public override DbConnection CreateConnection()
        {
            return new OleDbConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new OleDbCommand();
        }

        protected override void InitializeParameter(DbParameter dbParam, string name, SqlType sqlType)
        {
            base.InitializeParameter(dbParam, name, sqlType);

            if (sqlType.DbType == DbType.DateTime || sqlType.DbType == DbType.DateTime2 || sqlType.DbType == DbType.Date)
            {
                ((OleDbParameter)dbParam).OleDbType = OleDbType.Date;
            }
        }
    }
}
