/*
 * Checks the SQL text built by the insert and select helpers, including quoting, column prefixes,
 * culture-independent decimals, brackets and clearing.
 */
using System.Globalization;
using System.Threading;
using Valvobex.database.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J8 SQL text
    public class SqlTests
    {
        [Fact]
        public void insertQuotesTextAndDoublesQuotes()
        {
            SqlInsertUtil ins = new SqlInsertUtil("dev", "d_");
            ins.put("name", "O'Neil");
            ins.put("port", 502);
            ins.put("ch", 'x');
            ins.put("ms", 10L);
            // Every column gets the "d_" prefix and backticks; strings and chars are single-quoted
            // with the quote in O'Neil doubled, while ints and longs stay bare.
            Assert.Equal("insert into `dev`(`d_name`, `d_port`, `d_ch`, `d_ms`) values('O''Neil', 502, 'x', 10)", ins.getSql());
        }

        [Fact]
        public void decimalsKeepTheirPointInACommaCulture()
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                SqlInsertUtil ins = new SqlInsertUtil("dev");
                ins.put("v", 1.5);
                ins.put("f", 0.25f);
                Assert.Equal("insert into `dev`(`v`, `f`) values(1.5, 0.25)", ins.getSql());
                SqlSelectUtil sel = new SqlSelectUtil("dev");
                sel.select("*");
                sel.setCondition("v", 1.5, ">");
                // The select uses no backticks and leaves two spaces before "where".
                Assert.Equal("select * from dev  where v>1.5", sel.getSql());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }

        [Fact]
        public void selectJoinsConditionsAndBrackets()
        {
            SqlSelectUtil sel = new SqlSelectUtil("dev", "d_");
            sel.select("id");
            sel.select("port", "max");
            sel.setCondition("name", "a'b");
            sel.setLeftBracket();
            sel.setCondition("port", 1);
            // The fourth argument joins this condition with "or"; without it, conditions are
            // joined with "and".
            sel.setCondition("port", 2, "=", "or");
            sel.setRightBracket();
            sel.setCondition("ms", 5L, ">");
            sel.setOrderBy("id", "desc");
            sel.setLimit(0, 10);
            // The left bracket is joined by " and " like a condition, which is why two spaces come
            // before "(".
            Assert.Equal("select d_id,max(d_port) from dev  where d_name='a''b' and  ( d_port=1 or d_port=2 )  and d_ms>5 ORDER BY d_id desc limit 0,10", sel.getSql());

            sel.clearSelect();
            sel.clearCondition();
            sel.select("*");
            // With no conditions, no "where" is written and the table keeps its trailing space.
            Assert.Equal("select * from dev ", sel.getSql());
            sel.setLeftBracket();
            sel.setCondition("id", 3);
            sel.setRightBracket();
            // A bracket in the first condition position gets no joiner.
            Assert.Equal("select * from dev  where  ( d_id=3 ) ", sel.getSql());

            sel.clearCondition();
            sel.setOrderBy("id", "desc");
            sel.setLimit(5);
            // With one argument, setLimit writes only the row count.
            Assert.Equal("select * from dev  ORDER BY d_id desc limit 5", sel.getSql());
        }
    }
}
