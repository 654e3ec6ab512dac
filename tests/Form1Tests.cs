using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Xunit;

namespace EldeTor.Tests
{
    public class Form1Tests
    {
        //a socat pty pair, the test's null-modem cable: Form1 takes the first end, the test the other
        private static Process Cable(String a, String b)
        {
            Process socat = Process.Start("socat", "pty,raw,echo=0,link=" + a + " pty,raw,echo=0,link=" + b);
            for (Int32 i = 0; i < 100 && !File.Exists(b); i++)
                Thread.Sleep(50);
            return socat;
        }

        private static Form1 Connected(String port)
        {
            Form1 form = new Form1(new[] { port });
            form.Show();
            form.buttonConnect.PerformClick();
            return form;
        }

        [Fact]
        public void PortNameFromArgsIsInThePortBox()
        {
            using (Form1 form = new Form1(new[] { "/dev/ttyUSB0" }))
                Assert.Equal("/dev/ttyUSB0", form.comboBoxPort.Text);
        }

        [Fact]
        public void LinkCarriesBytesBothWaysAndDisconnectEndsTheThreads()
        {
            using (Process socat = Cable("/tmp/eldetor-test-a", "/tmp/eldetor-test-b"))
            using (SerialPort other = new SerialPort("/tmp/eldetor-test-b", 115200))
            using (Form1 form = Connected("/tmp/eldetor-test-a"))
            {
                other.ReadTimeout = 2000;
                other.Open();
                Assert.True(Form1.COM_Theards_Enable);
                other.Write(new byte[] { 1, 2, 3 }, 0, 3);
                for (Int32 i = 0; i < 40 && form.RX.GetSize() < 3; i++)
                    Thread.Sleep(50);
                Assert.Equal(new byte[] { 1, 2, 3 }, new[] { form.RX.Get(0), form.RX.Get(1), form.RX.Get(2) });
                form.TX.Add(4); form.TX.Add(5);
                Assert.Equal(4, other.ReadByte());
                Assert.Equal(5, other.ReadByte());
                form.buttonConnect.PerformClick();
                Assert.False(Form1.COM_Theards_Enable || form.RxThread.IsAlive || form.TxThread.IsAlive);
                Assert.Null(form.port);
                socat.Kill();
            }
        }

        [Fact]
        public void APortThatCannotBeOpenedStaysDisconnected()
        {
            foreach (String name in new[] { "", "/dev/eldetor-no-such-port" })
                using (Form1 form = Connected(name))
                {
                    Assert.NotEqual("", form.labelStatus.Text);
                    Assert.Null(form.port);
                    Assert.False(Form1.COM_Theards_Enable);
                }
        }

        [Fact]
        public void StepSkipsNoiseWaitsForTheRestAndDropsUnknownTypes()
        {
            using (Form1 form = new Form1(new String[0]))
            {
                foreach (byte b in new byte[] { 1, 2, 0xAA, (byte)'X', 0, 0, 0xAA, (byte)'O', 2, 0, 5 })
                    form.RX.Add(b);
                form.Step();
                Assert.Equal(5, form.RX.GetSize());//the 'O' frame waits for its second byte
                form.RX.Add(0);
                form.Step();
                Assert.Equal(0, form.RX.GetSize());
            }
        }
    }//end of class
}//end of namespace
