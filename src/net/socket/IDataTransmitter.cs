namespace Valvobex.net.socket
{
    /// <summary>
    /// 发送队列为空时由 ClientSocket 取下一帧数据，发送完成后调用 dataOK；由调用方实现
    /// </summary>
    public interface IDataTransmitter
    {
        byte[] getNextVO();

        void dataOK();
    }
}
