/*
 * Callbacks a TcpServer session drives; EchoHandle writes through its stored session, so it relies
 * on setSession being called before bytesReady.
 */
using Valvobex.utils;

namespace Valvobex.net.socket.tcp.server
{
    /// <summary>
    /// 会话的接收处理器，由调用方实现
    /// </summary>
    public interface ISocketHandle
    {
        void setSession(Session session);

        void bytesReady(ByteArray bytes);

        void idle();

        void close();
    }
}
