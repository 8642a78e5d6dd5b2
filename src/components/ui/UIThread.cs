/*
 * Queues the callback on the first open form's thread through BeginInvoke and returns at once.
 * With no form, or a form with no window handle yet, the callback runs synchronously on the
 * caller.
 */
using System.Windows.Forms;

namespace Valvobex.components.ui
{
    /// <summary>
    /// 把回调交给界面线程：有打开的窗体时经它的 BeginInvoke 执行，否则在当前线程直接执行
    /// </summary>
    public class UIThread
    {
        public delegate void CallBack(object arg);

        public static void call(CallBack fn, object arg)
        {
            Form form = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (form != null && form.IsHandleCreated)
                form.BeginInvoke(fn, arg);
            else
                fn(arg);
        }
    }
}
