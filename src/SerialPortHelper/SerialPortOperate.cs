/*
 * Finds serial ports by their Windows device name and opens them. GetComName asks WMI for Plug and
 * Play devices whose names contain "(COM", takes the port name from the brackets, and keeps those
 * whose name also contains the given text. Its result can be passed to OpenSerialPort, which opens
 * the port with fixed 8N1 framing and one-second timeouts.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Management;
using System.Text.RegularExpressions;

namespace SerialPortHelper
{
    /// <summary>
    /// 串口查找与打开
    /// </summary>
    public static class SerialPortOperate
    {
        /// <summary>
        /// 获取设备名称包含name的串口名（如"COM5"），找不到或无法查询WMI时返回空列表
        /// </summary>
        public static List<string> GetComName(string name)
        {
            List<string> comList = new List<string>();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'"))
                {
                    foreach (ManagementBaseObject device in searcher.Get())
                    {
                        string deviceName = device["Name"] as string;
                        // "USB Serial Device (COM5)" gives group 1 "COM5"; the later Contains test
                        // is case-sensitive, and an empty name matches every device.
                        Match match = Regex.Match(deviceName ?? "", @"\((COM\d+)\)");
                        if (match.Success && deviceName.Contains(name))
                        {
                            comList.Add(match.Groups[1].Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return comList;
        }

        /// <summary>
        /// 以8N1打开串口，失败返回null
        /// </summary>
        public static SerialPort OpenSerialPort(string portName, int baudRate)
        {
            try
            {
                SerialPort serialPort = new SerialPort(portName, baudRate, Parity.None, 8, StopBits.One);
                // These timeouts make reads in SerialPortCmd throw instead of blocking forever
                // when the device stays silent.
                serialPort.ReadTimeout = 1000;
                serialPort.WriteTimeout = 1000;
                serialPort.Open();
                return serialPort;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }
    }
}
