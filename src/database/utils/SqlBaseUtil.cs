/*
 * Base for the SQL text builders. Subclasses grow _front and _end as columns are added, prefix
 * names with _prev, and join the parts in getSql. Here put does nothing and getSql returns null.
 */
using System;

namespace Valvobex.database.utils
{
    public class SqlBaseUtil
    {
        protected string _prev = "";
        protected string _front = "";
        protected string _end = "";


        public SqlBaseUtil(string table, string prev) 
        {
            this._prev = prev;
        }

        /// <summary>
        /// Doubles single quotes, so it's becomes it''s inside a quoted literal; null stays null.
        /// </summary>
        protected static string escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public virtual void put(string name, string value)
        {}
        public virtual void put(string name, char value)
        {}
        public virtual void put(string name, int value)
        {}
        public virtual void put(string name, long value)
        {}
        public virtual void put(string name, double value)
        {}
        public virtual void put(string name, float value)
        {}
        public virtual string getSql()
        {
            return null;
        }
    }
}
