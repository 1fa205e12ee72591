// Stand-in for the e-ink sign (a device, not rebuilt): answers EZ Sign's serial protocol on the port named on
// its command line, keeping the packets it receives per slot and plane, and prints a line for each command.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace SignDevice
{
    public class Program
    {
        private const byte Head = 0xA5;
        private const byte RDY = 0x01;
        private const byte NotBlank = 0xFE;

        //位置 -> 颜色层 -> 包号 -> 16字节数据
        private static readonly Dictionary<int, Dictionary<int, Dictionary<int, byte[]>>> slots = new Dictionary<int, Dictionary<int, Dictionary<int, byte[]>>>();
        private static Dictionary<int, byte[]> plane;
        private static int currentSlot;

        public static void Main(string[] args)
        {
            SerialPort serialPort = new SerialPort(args[0], 9600, Parity.None, 8, StopBits.One);
            serialPort.Open();
            Console.WriteLine("sign ready on " + args[0]);
            while (true)
            {
                byte[] request = ReadFrame(serialPort);
                if (request == null)
                {
                    continue;
                }
                byte[] payload = request.Skip(4).Take(request[3]).ToArray();
                byte[] reply = Handle(request[2], payload);
                serialPort.Write(reply, 0, reply.Length);
            }
        }

        private static byte[] Handle(byte cmd, byte[] data)
        {
            switch (cmd)
            {
                case 0x00:
                    currentSlot = data[0];
                    Console.WriteLine("0x00 end of transfer: showing slot {0}", currentSlot);
                    return Reply(cmd, RDY);
                case 0x01:
                    bool holdsPicture = slots.ContainsKey(data[0]);
                    Console.WriteLine("0x01 begin transfer to slot {0}{1}", data[0], holdsPicture ? " (holds a picture)" : "");
                    return Reply(cmd, holdsPicture ? NotBlank : RDY);
                case 0x03:
                    if (!slots.ContainsKey(data[0]))
                    {
                        slots[data[0]] = new Dictionary<int, Dictionary<int, byte[]>>();
                    }
                    plane = slots[data[0]][data[1]] = new Dictionary<int, byte[]>();
                    Console.WriteLine("0x03 begin plane {0} of slot {1}", data[1] == 0 ? "black" : "red", data[0]);
                    return Reply(cmd, RDY);
                case 0x04:
                    int packet = (data[0] << 8) | data[1];
                    if (plane == null)
                    {
                        Console.WriteLine("0x04 packet {0} outside a plane", packet);
                        return Reply(cmd, 0x00);
                    }
                    plane[packet] = data.Skip(2).Take(16).ToArray();
                    Console.WriteLine("0x04 image packet {0}", packet);
                    return Reply(cmd, RDY);
                case 0x05:
                    int number = (data[2] << 8) | data[3];
                    byte[] stored = new byte[16];
                    if (slots.TryGetValue(data[0], out var planes) && planes.TryGetValue(data[1], out var packets) && packets.ContainsKey(number))
                    {
                        stored = packets[number];
                    }
                    Console.WriteLine("0x05 read packet {0} of plane {1}, slot {2}", number, data[1], data[0]);
                    return Reply(cmd, new byte[] { data[2], data[3] }.Concat(stored).ToArray());
                case 0x06:
                    currentSlot = data[0];
                    Console.WriteLine("0x06 show slot {0}", currentSlot);
                    return Reply(cmd, RDY);
                case 0x07:
                case 0x08:
                    List<int> filled = slots.Keys.OrderBy(k => k).ToList();
                    if (filled.Count > 0)
                    {
                        int index = filled.IndexOf(currentSlot) + (cmd == 0x07 ? -1 : 1);
                        currentSlot = filled[(index + filled.Count) % filled.Count];
                    }
                    Console.WriteLine("0x{0:X2} {1}: showing slot {2}", cmd, cmd == 0x07 ? "previous" : "next", currentSlot);
                    return Reply(cmd, RDY);
                case 0x09:
                    Console.WriteLine("0x09 power off");
                    return Reply(cmd, RDY);
                case 0x0A:
                    slots.Clear();
                    plane = null;
                    Console.WriteLine("0x0A factory reset: every slot emptied");
                    return Reply(cmd, RDY);
                default:
                    Console.WriteLine("0x{0:X2} unknown command", cmd);
                    return Reply(cmd, 0x00);
            }
        }

        private static byte[] ReadFrame(SerialPort serialPort)
        {
            while (serialPort.ReadByte() != Head)
            {
            }
            byte[] frame = new byte[4];
            frame[0] = Head;
            Read(serialPort, frame, 1, 3);
            Array.Resize(ref frame, frame[3] + 5);
            Read(serialPort, frame, 4, frame.Length - 4);
            if (frame[1] != 0x00 || frame[frame.Length - 1] != CheckSum(frame))
            {
                Console.WriteLine("bad frame dropped");
                return null;
            }
            return frame;
        }

        private static void Read(SerialPort serialPort, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int read = serialPort.Read(buffer, offset, count);
                offset += read;
                count -= read;
            }
        }

        private static byte[] Reply(byte cmd, params byte[] payload)
        {
            byte[] frame = new byte[payload.Length + 5];
            frame[0] = Head;
            frame[1] = 0x01;
            frame[2] = cmd;
            frame[3] = (byte)payload.Length;
            payload.CopyTo(frame, 4);
            frame[frame.Length - 1] = CheckSum(frame);
            return frame;
        }

        private static byte CheckSum(byte[] frame)
        {
            return (byte)frame.Take(frame.Length - 1).Sum(b => b);
        }
    }
}
