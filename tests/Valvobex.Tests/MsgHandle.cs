using System.Net;
using Valvobex.net.socket;

namespace Valvobex.Tests
{
    /// <summary>Keeps a copy of the last bytes handed to packData and who sent them.</summary>
    class MsgHandle : IClientMsgHandle
    {
        public byte[] last;
        public IPEndPoint from;
        public void packData(byte[] bytes, int len, IPEndPoint point)
        {
            byte[] copy = new byte[len];
            System.Array.Copy(bytes, copy, len);
            from = point;
            last = copy;
        }
    }
}
