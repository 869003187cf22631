// Stand-in for the device maker's ProSerialPort, which can't be had here: every member hands on
// to System.IO.Ports.SerialPort.
using System;
using System.IO.Ports;

namespace BFDX.IO.Ports.Protocol_v1
{
    public sealed class ProSerialPort : IDisposable
    {
        private readonly SerialPort port = new SerialPort();

        public string PortName
        {
            get { return port.PortName; }
            set { port.PortName = value; }
        }

        public int BaudRate
        {
            get { return port.BaudRate; }
            set { port.BaudRate = value; }
        }

        public int ReadTimeout
        {
            get { return port.ReadTimeout; }
            set { port.ReadTimeout = value; }
        }

        public void Open()
        {
            port.Open();
        }

        public void WriteLine(string text)
        {
            port.WriteLine(text);
        }

        public string ReadLine()
        {
            return port.ReadLine();
        }

        public void Dispose()
        {
            port.Dispose();
        }
    }
}
