/*
 * Given to TcpServer.setFactory; EchoFactory returns a new EchoHandle from every call.
 */
namespace Valvobex.net.socket.tcp.server
{
    /// <summary>
    /// 为每个新会话生成接收处理器，由调用方实现
    /// </summary>
    public interface ITSFactory
    {
        ISocketHandle getRecvHandle(Session session);
    }
}
