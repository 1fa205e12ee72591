namespace SerialPortHelper
{
    /// <summary>
    /// 设备应答中的状态与指令字
    /// </summary>
    public enum EDPCmdMCU : byte
    {
        RDY = 0x01,      //完成/就绪
        _ack_OTA = 0x03  //开始传送一个颜色层的应答指令
    }
}
