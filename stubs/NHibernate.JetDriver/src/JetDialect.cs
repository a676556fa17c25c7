// Stand-in for NHibernate.JetDriver (not served by any registry): the Access (Jet) SQL dialect,
// with what the EvlaVo queries need: TOP paging, COUNTER identity and @@IDENTITY, bracket
// quoting, True/False and Now().
using System.Data;
using NHibernate.Dialect.Function;
using NHibernate.SqlCommand;

namespace NHibernate.JetDriver
{
    public class JetDialect : NHibernate.Dialect.Dialect
    {
        public JetDialect()
        {
            RegisterColumnType(DbType.Boolean, "BIT");
            RegisterColumnType(DbType.Byte, "BYTE");
            RegisterColumnType(DbType.Int16, "SMALLINT");
            RegisterColumnType(DbType.Int32, "INTEGER");
            RegisterColumnType(DbType.Int64, "INTEGER");
            RegisterColumnType(DbType.Single, "REAL");
            RegisterColumnType(DbType.Double, "FLOAT");
            RegisterColumnType(DbType.Decimal, "CURRENCY");
            RegisterColumnType(DbType.Currency, "CURRENCY");
            RegisterColumnType(DbType.DateTime, "DATETIME");
            RegisterColumnType(DbType.Date, "DATETIME");
            RegisterColumnType(DbType.Guid, "GUID");
            RegisterColumnType(DbType.AnsiString, "TEXT(255)");
            RegisterColumnType(DbType.AnsiString, 255, "TEXT($l)");
            RegisterColumnType(DbType.String, "TEXT(255)");
            RegisterColumnType(DbType.String, 255, "TEXT($l)");
            RegisterColumnType(DbType.String, 1073741823, "MEMO");
            RegisterColumnType(DbType.Binary, "IMAGE");

            RegisterFunction("current_timestamp", new NoArgSQLFunction("Now", NHibernateUtil.DateTime, true));
            RegisterFunction("year", new StandardSQLFunction("Year", NHibernateUtil.Int32));
            RegisterFunction("month", new StandardSQLFunction("Month", NHibernateUtil.Int32));
            RegisterFunction("day", new StandardSQLFunction("Day", NHibernateUtil.Int32));
            RegisterFunction("length", new StandardSQLFunction("Len", NHibernateUtil.Int32));
            RegisterFunction("upper", new StandardSQLFunction("UCase"));
            RegisterFunction("lower", new StandardSQLFunction("LCase"));
            RegisterFunction("concat", new VarArgsSQLFunction(NHibernateUtil.String, "(", "&", ")"));

            // There is no schema reader for Jet, so reserved words are not read from the file
            // when the session factory is built.
            DefaultProperties[NHibernate.Cfg.Environment.Hbm2ddlKeyWords] = "none";
        }

        public override char OpenQuote => '[';

        public override char CloseQuote => ']';

        public override string ToBooleanValueString(bool value) => value ? "True" : "False";

        public override string CurrentTimestampSQLFunctionName => "Now()";

        public override string CurrentTimestampSelectString => "SELECT Now()";

        public override bool SupportsIdentityColumns => true;

        public override string IdentityColumnString => "COUNTER";

        public override bool HasDataTypeInIdentityColumn => false;

        public override string IdentitySelectString => "SELECT @@IDENTITY";

        // Jet has TOP n but no offset, and the row count must be written into the text.
        public override bool SupportsLimit => true;

        public override bool SupportsLimitOffset => false;

        public override bool SupportsVariableLimit => false;

        /// <summary>
        /// Puts TOP n after SELECT (or SELECT DISTINCT).
        /// </summary>
        public override SqlString GetLimitString(SqlString queryString, SqlString offset, SqlString limit)
        {
            if (limit == null)
            {
                return queryString;
            }

            int insertAt = queryString.IndexOfCaseInsensitive("select distinct");
            insertAt = insertAt >= 0 ? insertAt + "select distinct".Length : queryString.IndexOfCaseInsensitive("select") + "select".Length;

            return queryString.Insert(insertAt, new SqlString(" top ", limit));
        }
    }
}
