/*
 * Process-wide event bus: static methods forward to one shared EventDispatcher, so any code can
 * add listeners and dispatch by type string without holding an instance. Only the zero- and
 * one-argument add and dispatch forms and the zero-argument remove are exposed.
 */
namespace Valvobex.events
{
    /// <summary>
    /// 事件分发器
    /// </summary>
    class SDispatcher
    {
        private static EventDispatcher _ins = new EventDispatcher();

        public static void addEventListener(string type, EventDispatcher.Callback listener)
        {
            _ins.addEventListener(type, listener);
        }

        public static void addEventListener<T>(string type, EventDispatcher.Callback<T> listener)
        {
            _ins.addEventListener<T>(type, listener);
        }

        public static void removeEventListener(string type, EventDispatcher.Callback listener)
        {
            _ins.removeEventListener(type, listener);
        }

        public static void dispatchEvent(string type)
        {
            _ins.dispatchEvent(type);
        }

        public static void dispatchEvent<T>(string type, T arg)
        {
            _ins.dispatchEvent<T>(type, arg);
        }
    }
}
