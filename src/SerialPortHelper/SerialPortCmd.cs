/*
 * Builds request frames, writes them to an open serial port and reads back one reply frame,
 * keeping it only when its header, direction and checksum match. Send_cmdAsync builds the frame on
 * the calling thread and does the port I/O on a thread-pool task. Each named command wraps it, and
 * the status commands reduce the reply to whether its first data byte is RDY. Each call first
 * discards pending input, so two calls running at once on one port could mix their replies.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace SerialPortHelper
{
    /// <summary>
    /// 串口指令：发一帧请求，收一帧应答
    /// 帧格式：0xA5，方向(0x00 PC发出，0x01设备发出)，指令，数据长度n，数据n字节，校验和(前面所有字节之和的低字节)
    /// </summary>
    public class SerialPortCmd
    {
        private const byte Head = 0xA5;

        /// <summary>
        /// 发送指令并返回整帧应答，无应答或应答错误返回null
        /// </summary>
        /// <param name="delay">读应答前等待的毫秒数</param>
        public Task<byte[]> Send_cmdAsync(SerialPort serialPort, byte cmd, byte[] data, int delay = 0)
        {
            byte[] frame = new byte[data.Length + 5];
            frame[0] = Head;
            frame[1] = 0x00;
            frame[2] = cmd;
            // The length is one byte, so data must be at most 255 bytes to be counted exactly; an
            // 18-byte image packet gives frame[3] = 18 and a 23-byte frame.
            frame[3] = (byte)data.Length;
            Array.Copy(data, 0, frame, 4, data.Length);
            // The checksum covers every byte before it; for command 0x07 with no data, 0xA5 + 0x00
            // + 0x07 + 0x00 = 0xAC.
            frame[frame.Length - 1] = CheckSum(frame, frame.Length - 1);
            return Task.Run(() =>
            {
                try
                {
                    // Drops stale bytes from earlier traffic so that the 4-byte header read lines
                    // up with this reply.
                    serialPort.DiscardInBuffer();
                    serialPort.Write(frame, 0, frame.Length);
                    Thread.Sleep(delay);
                    byte[] reply = new byte[4];
                    // If the device stays silent, the port's read timeout throws and the catch
                    // below returns null.
                    ReadBytes(serialPort, reply, 0, 4);
                    if (reply[0] != Head || reply[1] != 0x01)
                    {
                        return null;
                    }
                    // Grows the buffer to the header, n data bytes and the checksum while keeping
                    // the four header bytes; n = 1 gives 6 bytes.
                    Array.Resize(ref reply, reply[3] + 5);
                    ReadBytes(serialPort, reply, 4, reply.Length - 4);
                    return reply[reply.Length - 1] == CheckSum(reply, reply.Length - 1) ? reply : null;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return null;
                }
            });
        }

        /// <summary>
        /// 发送一包图片数据：包号2字节+16字节数据
        /// </summary>
        public Task<bool> SendImageAsync(SerialPort serialPort, byte[] packet)
        {
            return SendStatusCmdAsync(serialPort, 0x04, packet);
        }

        /// <summary>
        /// 读取一包图片数据：位置，颜色，包号2字节；数据在应答[6..21]
        /// </summary>
        public Task<byte[]> GetImageAsync(SerialPort serialPort, byte[] cmd)
        {
            return Send_cmdAsync(serialPort, 0x05, cmd);
        }

        /// <summary>
        /// 显示指定位置的图片
        /// </summary>
        public Task<bool> SendAssignSite(SerialPort serialPort, byte site)
        {
            return SendStatusCmdAsync(serialPort, 0x06, new byte[] { site });
        }

        /// <summary>
        /// 上一张
        /// </summary>
        public Task<bool> SendUp(SerialPort serialPort)
        {
            return SendStatusCmdAsync(serialPort, 0x07, new byte[0]);
        }

        /// <summary>
        /// 下一张
        /// </summary>
        public Task<bool> SendNext(SerialPort serialPort)
        {
            return SendStatusCmdAsync(serialPort, 0x08, new byte[0]);
        }

        /// <summary>
        /// 关机
        /// </summary>
        public Task<bool> SendPoweroff(SerialPort serialPort)
        {
            return SendStatusCmdAsync(serialPort, 0x09, new byte[0]);
        }

        /// <summary>
        /// 恢复出厂设置（清空所有位置）
        /// </summary>
        public Task<bool> Send_FACTORY_SET(SerialPort serialPort)
        {
            return SendStatusCmdAsync(serialPort, 0x0A, new byte[0]);
        }

        private async Task<bool> SendStatusCmdAsync(SerialPort serialPort, byte cmd, byte[] data)
        {
            byte[] reply = await Send_cmdAsync(serialPort, cmd, data);
            // A null from failed I/O or a bad frame counts as failure, the same as a status byte
            // other than RDY.
            return reply != null && reply[4] == (byte)EDPCmdMCU.RDY;
        }

        private static void ReadBytes(SerialPort serialPort, byte[] buffer, int offset, int count)
        {
            // SerialPort.Read may return fewer bytes than asked for, so this loops until the whole
            // count has arrived.
            while (count > 0)
            {
                int read = serialPort.Read(buffer, offset, count);
                offset += read;
                count -= read;
            }
        }

        private static byte CheckSum(byte[] frame, int count)
        {
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += frame[i];
            }
            // Keeps only the low byte of the sum; 0x1FF becomes 0xFF.
            return (byte)sum;
        }
    }
}
