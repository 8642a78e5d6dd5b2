/*
 * Wraps a port description for display in a list. The text inside the last parentheses, cut at the
 * first "->", becomes the port name, and ToString shows that name in front of the leading
 * description.
 */
using System;

namespace Valvobex.utils.vo
{
    /// <summary>
    /// 适用于List将com端口格式化为串口并以(com端口->串口)的格式
    /// </summary>
    class SysComVO
    {
        private string _com;
        private string _text;
        public SysComVO(string s)
        {
            // For "USB Serial (COM3)" the port is "COM3" and the text is "COM3 USB Serial ". When
            // no '(' appears after position 0, the whole string is used for both.
            int c1 = s.LastIndexOf('(');
            if (c1 > 0)
            {
                int c2 = s.LastIndexOf(')');
                if (c2 < 0) c2 = s.Length;
                _com = s.Substring(c1 + 1, c2 - c1 - 1);
                _com = StringUtils.splits(_com, "->")[0];
                _text = _com + " " + s.Substring(0, c1);
            }
            else _com = _text = s;
        }
        public string getCom()
        {
            return _com;
        }
        public override string ToString()
        {
            return _text;
        }
    }
}
