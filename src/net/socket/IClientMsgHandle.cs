using System.Net;

namespace Valvobex.net.socket
{
    /// <summary>
    /// 接收数据处理器，由调用方实现（ClientSocket 传 null 的 point，Udp 传发送方地址）
    /// </summary>
    public interface IClientMsgHandle
    {
        void packData(byte[] bytes, int len, IPEndPoint point);
    }
}
