using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SerialPortHelper;
using Xunit;

namespace SerialPortHelper.Tests
{
    /// <summary>
    /// A socat pty pair in a temporary folder; the stand-in sign on one end when asked, the program's side opened on the other.
    /// </summary>
    public sealed class PtyPair : IDisposable
    {
        /// <summary>
        /// A random folder name gives each pair its own link paths, so pairs made by different
        /// tests do not share links.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Process socat;
        private readonly Process sign;
        public SerialPort Port { get; }

        public PtyPair(bool withSign)
        {
            Directory.CreateDirectory(folder);
            string pc = Path.Combine(folder, "pc"), device = Path.Combine(folder, "sign");
            socat = Process.Start("socat", $"pty,raw,echo=0,link={pc} pty,raw,echo=0,link={device}");
            // Polls up to 100 times at 50 ms, about five seconds, for socat to create both links;
            // after that the constructor goes on regardless.
            for (int i = 0; i < 100 && !(File.Exists(pc) && File.Exists(device)); i++)
            {
                Thread.Sleep(50);
            }
            if (withSign)
            {
                // Redirecting output lets the constructor wait for the sign's first line, which
                // the stub prints only after opening its port, so no request goes out before the
                // sign listens.
                ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
                info.ArgumentList.Add(typeof(SignDevice.Program).Assembly.Location);
                info.ArgumentList.Add(device);
                sign = Process.Start(info);
                sign.StandardOutput.ReadLine(); // "sign ready on ..."
                // The rest of the output is drained in the background, so the sign's per-command
                // WriteLine calls do not stall once the pipe buffer fills.
                Task.Run(() => sign.StandardOutput.ReadToEnd());
            }
            Port = SerialPortOperate.OpenSerialPort(pc, 9600);
        }

        public void Dispose()
        {
            Port?.Close();
            // The sign is killed before socat, and a null sign (withSign false) is skipped.
            foreach (Process process in new[] { sign, socat }.Where(p => p != null))
            {
                process.Kill();
                process.WaitForExit();
            }
            // The recursive delete also removes the two pty links.
            Directory.Delete(folder, true);
        }
    }

    public class SerialPortCmdTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so no SerialPortCmd state carries over
        /// between tests.
        /// </summary>
        private readonly SerialPortCmd serialPortCmd = new SerialPortCmd();

        [Fact]
        public async Task SendThenRead_GivesBackTheBytesSent()
        {
            using (PtyPair pair = new PtyPair(true))
            {
                SerialPort serialPort = pair.Port;
                Random random = new Random(7);
                // 4736 bytes is 296 packets of 16 bytes, the size of one 296x128 plane, and seed 7
                // makes the data repeatable.
                byte[][] planes = { new byte[4736], new byte[4736] };
                random.NextBytes(planes[0]);
                random.NextBytes(planes[1]);
                byte[] sit = { 2 };

                // Reply frames are head, direction, command, length, payload, so index 4 is the
                // first payload byte; an empty slot in a fresh sign answers RDY.
                Assert.Equal((byte)EDPCmdMCU.RDY, (await serialPortCmd.Send_cmdAsync(serialPort, 1, sit))[4]);
                for (int b = 0; b < 2; b++)
                {
                    byte[] retCmd = await serialPortCmd.Send_cmdAsync(serialPort, 3, new byte[] { sit[0], (byte)b });
                    Assert.Equal(1, retCmd[1]);
                    Assert.Equal((byte)EDPCmdMCU._ack_OTA, retCmd[2]);
                    Assert.Equal((byte)EDPCmdMCU.RDY, retCmd[4]);
                    for (int j = 0; j < planes[b].Length; j += 16)
                    {
                        // Packet layout is a big-endian packet number followed by 16 data bytes;
                        // for example, j = 4720 gives packet 295, sent as 0x01, 0x27.
                        byte[] tempByte = new byte[18];
                        tempByte[0] = (byte)((j / 16) >> 8);
                        tempByte[1] = (byte)(j / 16);
                        Array.Copy(planes[b], j, tempByte, 2, 16);
                        Assert.True(await serialPortCmd.SendImageAsync(serialPort, tempByte));
                    }
                }
                // Command 0 ends the transfer; only the presence of a reply is checked.
                Assert.NotNull(await serialPortCmd.Send_cmdAsync(serialPort, 0, sit));

                for (int b = 0; b < 2; b++)
                {
                    for (int i = 0; i < 296; i++)
                    {
                        // The reply payload echoes the two packet-number bytes before the 16
                        // stored bytes, so the data sits at indexes 6 to 21.
                        byte[] retCmd = await serialPortCmd.GetImageAsync(serialPort, new byte[] { sit[0], (byte)b, (byte)(i >> 8), (byte)i });
                        Assert.Equal(planes[b].Skip(i * 16).Take(16), retCmd.Skip(6).Take(16));
                    }
                }
            }
        }

        [Fact]
        public async Task BeginTransfer_ToAFilledSlot_AnswersNotBlankUntilFactoryReset()
        {
            using (PtyPair pair = new PtyPair(true))
            {
                byte[] site = { 1 };
                // Opening plane 0 of slot 1 and storing one all-zero packet makes the stub count
                // slot 1 as holding a picture; the reply to command 3 is not checked here.
                await serialPortCmd.Send_cmdAsync(pair.Port, 3, new byte[] { site[0], 0 });
                Assert.True(await serialPortCmd.SendImageAsync(pair.Port, new byte[18]));

                Assert.Equal(0xFE, (await serialPortCmd.Send_cmdAsync(pair.Port, 1, site, 0))[4]);
                // The stub's factory reset empties every slot, so the same begin-transfer command
                // answers RDY again.
                Assert.True(await serialPortCmd.Send_FACTORY_SET(pair.Port));
                Assert.Equal((byte)EDPCmdMCU.RDY, (await serialPortCmd.Send_cmdAsync(pair.Port, 1, site, 0))[4]);
            }
        }

        [Fact]
        public async Task DeviceCommands_AreAnsweredReady()
        {
            using (PtyPair pair = new PtyPair(true))
            {
                Assert.True(await serialPortCmd.SendAssignSite(pair.Port, 3));
                Assert.True(await serialPortCmd.SendUp(pair.Port));
                Assert.True(await serialPortCmd.SendNext(pair.Port));
                Assert.True(await serialPortCmd.SendPoweroff(pair.Port));
            }
        }

        [Fact]
        public async Task NoSign_NoReplyWithinTheTimeOut_AndAMissingPortDoesNotOpen()
        {
            // Only socat runs here, so nothing answers; the five-second bound covers both calls
            // together.
            using (PtyPair pair = new PtyPair(false))
            {
                Stopwatch stopwatch = Stopwatch.StartNew();
                Assert.Null(await serialPortCmd.Send_cmdAsync(pair.Port, 1, new byte[] { 0 }));
                Assert.False(await serialPortCmd.SendUp(pair.Port));
                Assert.True(stopwatch.ElapsedMilliseconds < 5000);
            }
            // Runs after the pair is disposed; a path that does not exist must give null rather
            // than throw.
            Assert.Null(SerialPortOperate.OpenSerialPort(Path.Combine(Path.GetTempPath(), "no-such-port"), 9600));
        }
    }
}
