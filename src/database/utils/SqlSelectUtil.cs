/*
 * Builds a SELECT statement from three parts: a column list in _front, the table in _end, and one
 * _condition string. That string holds where terms, brackets, ORDER BY and LIMIT in the order they
 * are called. getSql adds where only when _condition starts with a term or bracket, so calls must
 * follow SQL clause order: conditions, then setOrderBy, then setLimit.
 */
using System.Globalization;

namespace Valvobex.database.utils
{
    public class SqlSelectUtil : SqlBaseUtil
    {
        private string _condition = "";
        /// <summary>
        /// Set by setLeftBracket so that the next setCondition skips its union word right after the
        /// bracket.
        /// </summary>
        private bool _bLeft = false;


        public SqlSelectUtil(string table, string prev = "") : base(table, prev)
        {
            this._front = "";
            // The table name goes in unquoted, unlike in the insert builder.
            this._end = " from " + table + " ";
        }

        public void clearSelect()
        {
            this._front = "";
        }

        public void clearCondition()
        {
            _condition = "";
        }

        public void select(string name, string func = "")
        {
            // "*" bypasses the prefix and the function; otherwise, with prev a.,
            // select("id","count") adds count(a.id). With no select call, getSql yields an empty
            // column list.
            if (name != "*")
            {
                name = _prev + name;
                if (func != "")
                {
                    name = func + "(" + name + ")";
                }
            }
            if (this._front != "")
                this._front += ",";
            this._front += name;
        }

        public void setLeftBracket()
        {
            //如果不是第一个
            if (this._condition != "")
                this._condition += " and ";

            this._condition += " ( ";
            _bLeft = true;
        }

        public void setRightBracket()
        {
            this._condition += " ) ";
        }

        /// <summary>
        /// For example, setCondition("a",1), setLeftBracket(), setCondition("b",2),
        /// setCondition("c",3,"=","or"), setRightBracket() yields a=1 and  ( b=2 or c=3 ) .
        /// </summary>
        public void setCondition(string name, string value, string fuhao = "=", string union = "and")
        {
            name = _prev + name;
            value = "'" + escape(value) + "'";
            //如果不是第一个并且前面没有左括号，先放个and
            if (this._condition != "" && !_bLeft)
                this._condition += " " + union + " ";
            _bLeft = false;

            // fuhao is inserted raw without spaces, so ">=" gives age>=18; a null string value
            // becomes ''.
            this._condition += name + fuhao + value;
        }

        public void setCondition(string name, int value, string fuhao = "=", string union = "and")
        {
            name = _prev + name;
            if (this._condition != "" && !_bLeft)
                this._condition += " " + union + " ";
            _bLeft = false;

            this._condition += name + fuhao + value.ToString();
        }
        public void setCondition(string name, long value, string fuhao = "=", string union = "and")
        {
            name = _prev + name;
            if (this._condition != "" && !_bLeft)
                this._condition += " " + union + " ";
            _bLeft = false;

            this._condition += name + fuhao + value.ToString();
        }
        public void setCondition(string name, double value, string fuhao = "=", string union = "and")
        {
            name = _prev + name;
            if (this._condition != "" && !_bLeft)
                this._condition += " " + union + " ";
            _bLeft = false;

            this._condition += name + fuhao + value.ToString(CultureInfo.InvariantCulture);
        }
        public void setCondition(string name, char value, string fuhao = "=", string union = "and")
        {
            name = _prev + name;
            if (this._condition != "" && !_bLeft)
                this._condition += " " + union + " ";
            _bLeft = false;

            this._condition += name + fuhao + "'" + escape(value.ToString()) + "'";
        }

        public void setLimit(int b)
        {
            // Appended to the same string, so it lands after whatever conditions and ORDER BY came
            // before it.
            this._condition += " limit " + b.ToString();
        }

        public void setLimit(int b, int c)
        {
            this._condition += " limit " + b.ToString() + "," + c.ToString();
        }

        public void setOrderBy(string key, string desc = "")
        {
            key = _prev + key;
            this._condition += " ORDER BY " + key + " " + desc;
        }

        public override string getSql()
        {
            //只有排序或limit时不写where
            bool onlyTail = _condition.StartsWith(" ORDER BY ") || _condition.StartsWith(" limit ");
            // For example, select("*") and setOrderBy("id","desc") on table t give select * from t
            // ORDER BY id desc, with no where.
            return "select " + this._front + this._end + (_condition != "" && !onlyTail ? " where " : "") + _condition;
        }

    }
}
