/*
 * Formats and parses local date-time strings and converts between DateTime and second or
 * millisecond counts since 1970. It also keeps an estimated server clock: setServerTime stores a
 * parsed server time together with the local millisecond count at that moment, and getServerTime
 * adds the elapsed whole seconds to it. Until setServerTime gets a non-empty string, getServerTime
 * returns local time. Most formatters zero-pad fields through getTwo.
 */
using System;

namespace Valvobex.utils
{
	class DateUtils
	{
        /// <summary>
        /// -1 means no server time has been set, and getServerTime checks for that value; otherwise
        /// this holds a getNowTicks reading.
        /// </summary>
        private static long _beginTime = -1;
        private static DateTime _serverTime;
        /// <summary>
        /// 设置服务器时间
        /// </summary>
        /// <param name="s"></param>
        public static void setServerTime(string s)
        {
            if (s != "" && s != null)
            {
                _beginTime = getNowTicks();
                // getFromTimeStr throws if the text does not have both a date part and a time part.
                _serverTime = getFromTimeStr(s);
            }
        }

        /// <summary>
        /// The current time in milliseconds counted from DateTime.Ticks. This is not a Unix epoch
        /// value.
        /// </summary>
        public static long getNowTicks()
        {
            return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        }

        public static string getServerTime()
        {
            if (_beginTime == -1)
                return getTimeStr();


            // Integer division drops partial seconds, so 2500 ms after setServerTime adds 2
            // seconds.
            return getTimeStr(_serverTime.AddSeconds((getNowTicks()-_beginTime)/1000));
        }

        public static long DateTimeToUnixTimestamp(DateTime dateTime)
        {
            // Converting 1970-01-01 from UTC to local time makes the difference equal Unix seconds
            // for a local dateTime; the int cast drops fractional seconds.
            DateTime dateStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            return (int)(dateTime - dateStart).TotalSeconds;
        }
        //从1970.1.1 8:0:0 开始到现在的 毫秒数
        public static long getMilliscond()
        {
            // 8*60*60*1000 = 28,800,000 ms is subtracted from the count since local 1970-01-01
            // midnight, so the result equals Unix milliseconds only when the local offset is
            // UTC+8.
            return (long)DateTime.Now.Subtract(DateTime.Parse("1970-1-1 0:0:0")).TotalMilliseconds - 8 * 60 * 60 * 1000;
        }
        //从1970.1.1 8:0:0 开始到现在的 毫秒数
        public static long getMilliscond(String timestr)
        {
            // Same arithmetic as the parameterless overload, applied to a time parsed by
            // getFromTimeStr.
            return (long)getFromTimeStr(timestr).Subtract(DateTime.Parse("1970-1-1 0:0:0")).TotalMilliseconds - 8 * 60 * 60 * 1000;
        }
        //从1970.1.1 8:0:0 开始到现在的 毫秒数
        public static long getMilliscond(DateTime dt)
        {
            return (long)dt.Subtract(DateTime.Parse("1970-1-1 0:0:0")).TotalMilliseconds - 8 * 60 * 60 * 1000;
        }

        /// <summary>
        /// 获取当前uft
        /// </summary>
        /// <returns></returns>
        public static long getCurretTimestamp()
        {
            return DateTimeToUnixTimestamp(DateTime.Now);
        }

        public static DateTime UnixTimestampToDateTime(long timeStamp)
        {
            DateTime dateStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Appending seven zeros multiplies the seconds by 10^7 and turns them into 100 ns
            // ticks, so 5 becomes 50000000 ticks, which is 5 seconds.
            Int64 lTime = Int64.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dateStart.Add(toNow);
        }



        /// <summary>
        /// Formats a count of seconds as HH:MM:SS without wrapping at 24 hours: 3725 gives
        /// "01:02:05" and 90000 gives "25:00:00".
        /// </summary>
        public static string getTime(long t)
        {
            String s = "";
            long n = t / 3600;
            s += n >= 10 ? n.ToString() : "0" + n;

            t -= n * 3600;

            n = t / 60;

            s += ":";
            s += n >= 10 ? n.ToString() : "0" + n;

            t -= n * 60;

            s += ":";
            s += t >= 10 ? t.ToString() : "0" + t;

            return s;

        }


        /// <summary>
        /// Accepts "yyyy-M-d H:m" or "yyyy/M/d H:m" with an optional ":s"; without it the seconds
        /// are 0.
        /// </summary>
        public static DateTime getFromTimeStr(string s)
        {
            // Only the first two space-separated parts are used, and arr[1] must exist.
            string[] arr = s.Split(' ');
            string[] date = arr[0].Split('-');
            // If there is no '-', the date is split on '/' instead.
            if (date.Length == 1) date = arr[0].Split('/');
            string[] time = arr[1].Split(':');

            DateTime d = new DateTime(int.Parse(date[0]), int.Parse(date[1]), int.Parse(date[2]), int.Parse(time[0]), int.Parse(time[1]), time.Length > 2 ? int.Parse(time[2]) : 0);

            return d;
        }

        //得到时间字符 2011-12-18 15:11:21
        public static string getTimeStr()
        {
            return getTimeStr(DateTime.Now);
        }
        public static string getTimeStr(DateTime d)
        {

            return d.Year + "-" + getTwo(d.Month) + "-" + getTwo(d.Day) + " " + getTwo(d.Hour) + ":" + getTwo(d.Minute) + ":" + getTwo(d.Second);
        }


        public static string getTimeStrNoYear()
        {
            return getTimeStrNoYear(DateTime.Now);
        }
        public static string getTimeStrNoYear(DateTime d)
        {

            return getTwo(d.Month) + "-" + getTwo(d.Day) + " " + getTwo(d.Hour) + ":" + getTwo(d.Minute) + ":" + getTwo(d.Second);
        }


        public static string getTimeStrMs()
        {
            return getTimeStrMs(DateTime.Now);
        }


        public static string getTimeStrMs(DateTime d)
        {
            // Padding with "000" and keeping the last three characters yields three digits: 7 ms
            // becomes "0007", then "007".
            String s = "000" + d.Millisecond;
            return getTwo(d.Hour) + ":" + getTwo(d.Minute) + ":" + getTwo(d.Second) + "." + s.Substring(s.Length - 3);
        }


        public static string getTimeStrMs1()
        {
            return getTimeStrMs1(DateTime.Now);
        }
        public static string getTimeStrMs1(DateTime d)
        {

            String s = "000" + d.Millisecond;
            return d.Year + "-" + getTwo(d.Month) + "-" + getTwo(d.Day) + " " + getTwo(d.Hour) + ":" + getTwo(d.Minute) + ":" + getTwo(d.Second) + "." + s.Substring(s.Length - 3);
        }


        public static string getTimeStr2()
        {
            return getTimeStr2(DateTime.Now);
        }

        /// <summary>
        /// Example output: 20111121 131520.
        /// </summary>
        public static string getTimeStr2(DateTime d) //20111121 131520
        {

            return d.Year + "" + getTwo(d.Month) + "" + getTwo(d.Day) + " " + getTwo(d.Hour) + "" + getTwo(d.Minute) + "" + getTwo(d.Second);
        }

        //方便作文件名用
        public static string getTimeStr2_1() {
            return getTimeStr2_1(DateTime.Now);
        }
        public static string getTimeStr2_1(DateTime d)
        {

            return d.Year + "" + getTwo(d.Month) + "" + getTwo(d.Day);
        }

        //方便作文件名用
        public static string getTimeStr2_2()
        {
            return getTimeStr2_2(DateTime.Now);
        }

        /// <summary>
        /// Gives the same text as getTimeStr4.
        /// </summary>
        public static string getTimeStr2_2(DateTime d) //20111121_131520
        {

            return d.Year + "" + getTwo(d.Month) + "" + getTwo(d.Day) + "_" + getTwo(d.Hour) + "" + getTwo(d.Minute) + "" + getTwo(d.Second);
        }


        /// <summary>
        /// Produces the same text as getTimeStrMs for the current time.
        /// </summary>
        public static string getTimeStr3()
        {
            DateTime d = DateTime.Now;
            string sms =  "000" + d.Millisecond;
            return getTwo(d.Hour) + ":" + getTwo(d.Minute) + ":" + getTwo(d.Second) + "." + sms.Substring(sms.Length - 3);
        }

        public static string getTimeStr4()
        {
            return getTimeStr4(DateTime.Now);
        }
        public static string getTimeStr4(DateTime d)
        {

            return d.Year + "" + getTwo(d.Month) + "" + getTwo(d.Day) + "_" + getTwo(d.Hour) + "" + getTwo(d.Minute) + "" + getTwo(d.Second);
        }


        /// <summary>
        /// 毫秒级
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string getTimeStr(long time)
        {

            // The argument is in milliseconds; dividing by 1000 truncates it to whole seconds
            // before the conversion.
            return getTimeStr(UnixTimestampToDateTime(time / 1000));
        }


        /// <summary>
        /// Adds a leading zero to 0-9, so 5 gives "05" and 12 stays "12".
        /// </summary>
        private static string getTwo(int n)
        {

            if (n < 10) return "0" + n; 
            return n + "";
        }

        public static long getUTSFromTimeStr(string s)
        {
            // The parsed time is taken as local time and returned as Unix seconds.
            return DateTimeToUnixTimestamp(getFromTimeStr(s));
        }
	}
}
