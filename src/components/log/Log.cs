/*
 * Writes msg as one line to standard output, prefixed by DateUtils.getTimeStr() and a space when
 * showTime is true.
 */
using System;
using Valvobex.utils;

namespace Valvobex.components.log
{
    /// <summary>
    /// 日志：输出一行到标准输出
    /// </summary>
    public class Log
    {
        public static void log(string msg, bool showTime)
        {
            Console.WriteLine(showTime ? DateUtils.getTimeStr() + " " + msg : msg);
        }
    }
}
