using System.Globalization;

namespace Valvobex.database.utils
{
    public class SqlInsertUtil : SqlBaseUtil
    {
        private bool _b = false;

        public SqlInsertUtil(string table, string prev = "")
            : base(table, prev)
        {
            this._b = false;
            this._front = "insert into `" + table + "`(";
            this._end = " values(";
        }
        public override void put(string name, string value)
        {
            name = _prev + name;
            this._front += (_b ? ", `" : "`") + name + "`";
            this._end += (_b ? ", '" : "'") + escape(value) + "'";
            _b = true;
        }
        public override void put(string name, char value)
        {
            name = _prev + name;
            this._front += (_b ? ", `" : "`") + name + "`";
            this._end += (_b ? ", '" : "'") + escape(value.ToString()) + "'";
            _b = true;
        }
        public override void put(string name, int value)
        {
            name = _prev + name;
            this._front += (_b ? ", `" : "`") + name + "`";
            this._end += (_b ? ", " : "") + value.ToString();
            _b = true;
        }
        public override void put(string name, long value)
        {
            name = _prev + name;
            this._front += (_b ? ", `" : "`") + name + "`";
            this._end += (_b ? ", " : "") + value.ToString();
            _b = true;
        }
        public override void put(string name, double value)
        {
            name = _prev + name;
            this._front += (_b ? ", `" : "`") + name + "`";
            this._end += (_b ? ", " : "") + value.ToString(CultureInfo.InvariantCulture);
            _b = true;
        }
        public override void put(string name, float value)
        {
            name = _prev + name;
            this._front += (_b ? ", `" : "`") + name + "`";
            this._end += (_b ? ", " : "") + value.ToString(CultureInfo.InvariantCulture);
            _b = true;
        }
        public override string getSql()
        {
            return this._front + ")" + this._end + ")";
        }
    }
}
