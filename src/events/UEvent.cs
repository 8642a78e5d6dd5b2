/*
 * Shared event type strings, plus currentTarget, which EventDispatcher's dispatch methods point at
 * the dispatching instance while listeners run and then restore.
 */
namespace Valvobex.events
{
    class UEvent
    {
        /// <summary>
        /// 数据变化
        /// </summary>
        public static string CHANGED = "CHANGED";
        /// <summary>
        /// 关闭
        /// </summary>
        public static string CLOSED = "CLOSED";

        public const string G_MOUSE_DOWN = "G_MOUSE_DOWN";
        public const string G_MOUSE_UP = "G_MOUSE_UP";

        public static string DATA = "___data";
        public static EventDispatcher currentTarget = null;
    }
}
