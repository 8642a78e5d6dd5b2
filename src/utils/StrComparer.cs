using System.Collections;

namespace Valvobex.utils
{
    /// <summary>
    /// 按 ToString() 的文字排序（DeviceUtils.getAllCom 用它排 SysComVO）
    /// </summary>
    public class StrComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return string.Compare(x?.ToString(), y?.ToString());
        }
    }
}
