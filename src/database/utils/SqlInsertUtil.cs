/*
 * Builds one INSERT statement. Each put call appends a backquoted column to _front and its literal
 * to _end, so columns and values stay in the same order, and getSql closes both lists. Strings and
 * chars are quoted and escaped; numbers are written bare.
 */
using System.Globalization;

namespace Valvobex.database.utils
{
    public class SqlInsertUtil : SqlBaseUtil
    {
        /// <summary>
        /// False until the first put, so only later columns and values get a leading comma.
        /// </summary>
        private bool _hasColumn = false;

        public SqlInsertUtil(string table, string prev = "")
            : base(table, prev)
        {
            this._hasColumn = false;
            this._front = "insert into `" + table + "`(";
            this._end = " values(";
        }
        public override void put(string name, string value)
        {
            name = _prev + name;
            this._front += (_hasColumn ? ", `" : "`") + name + "`";
            // A null value concatenates as empty, so it inserts '' rather than NULL.
            this._end += (_hasColumn ? ", '" : "'") + escape(value) + "'";
            _hasColumn = true;
        }
        public override void put(string name, char value)
        {
            name = _prev + name;
            this._front += (_hasColumn ? ", `" : "`") + name + "`";
            this._end += (_hasColumn ? ", '" : "'") + escape(value.ToString()) + "'";
            _hasColumn = true;
        }
        public override void put(string name, int value)
        {
            name = _prev + name;
            this._front += (_hasColumn ? ", `" : "`") + name + "`";
            this._end += (_hasColumn ? ", " : "") + value.ToString();
            _hasColumn = true;
        }
        public override void put(string name, long value)
        {
            name = _prev + name;
            this._front += (_hasColumn ? ", `" : "`") + name + "`";
            this._end += (_hasColumn ? ", " : "") + value.ToString();
            _hasColumn = true;
        }
        public override void put(string name, double value)
        {
            name = _prev + name;
            this._front += (_hasColumn ? ", `" : "`") + name + "`";
            // Invariant culture keeps the decimal point a dot, giving 1.5 rather than 1,5 under a
            // comma locale.
            this._end += (_hasColumn ? ", " : "") + value.ToString(CultureInfo.InvariantCulture);
            _hasColumn = true;
        }
        public override void put(string name, float value)
        {
            name = _prev + name;
            this._front += (_hasColumn ? ", `" : "`") + name + "`";
            this._end += (_hasColumn ? ", " : "") + value.ToString(CultureInfo.InvariantCulture);
            _hasColumn = true;
        }
        public override string getSql()
        {
            // With table t, put("name","it's") then put("n",3) gives insert into `t`(`name`, `n`)
            // values('it''s', 3); with no puts it gives insert into `t`() values().
            return this._front + ")" + this._end + ")";
        }
    }
}
