/*
 * End-to-end tests of Form1. Some join a pair of pseudo-terminals with an external relay process:
 * Form1 opens one end, and the test opens the other as a SerialPort, so bytes written at either
 * end come out at the other. Others skip the port, push bytes straight into RX and call Step,
 * which checks framing, lamps and drawing without threads. Key presses call Control's protected
 * mouse handlers through reflection, because the key buttons respond only to MouseDown and
 * MouseUp.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using Xunit;

namespace EldeTor.Tests
{
    public class Form1Tests
    {
        //a socat pty pair, the test's null-modem cable: Form1 takes the first end, the test the other
        private static Process Cable(String a, String b)
        {
            // Without this, a link left over from an earlier run would pass the wait below before
            // the new pair exists.
            File.Delete(b);//a link that a killed socat left
            Process socat = Process.Start("socat", "pty,raw,echo=0,link=" + a + " pty,raw,echo=0,link=" + b);
            // Waits up to 100 x 50 ms = 5 s for the relay to create the second link.
            for (Int32 i = 0; i < 100 && !File.Exists(b); i++)
                Thread.Sleep(50);
            return socat;
        }

        private static Form1 Connected(String port)
        {
            Form1 form = new Form1(new[] { port });
            // Shown first because PerformClick does nothing on a button that cannot be selected,
            // and a hidden form's button cannot be.
            form.Show();
            form.buttonConnect.PerformClick();
            return form;
        }

        private static void Feed(Form1 form, params byte[] bytes)
        {
            foreach (byte b in bytes)
                form.RX.Add(b);
            // Runs the frame parser directly on the test thread, as one timer tick would.
            form.Step();
        }

        private static void Mouse(Button key, String handler)
        {
            // OnMouseDown and OnMouseUp raise the MouseDown and MouseUp events that Form1's
            // constructor subscribed to.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(key, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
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
                other.Write(new byte[] { 1, 2, 3 }, 0, 3);
                // Gives the RX thread up to 2 s to pass the bytes on.
                for (Int32 i = 0; i < 40 && form.RX.GetSize() < 3; i++)
                    Thread.Sleep(50);
                Assert.Equal(new byte[] { 1, 2, 3 }, new[] { form.RX.Get(0), form.RX.Get(1), form.RX.Get(2) });
                // A press and a release of MENU should give two frames, with key 0x0100 and then
                // 0.
                Mouse(form.keys[8], "OnMouseDown");//MENU
                Mouse(form.keys[8], "OnMouseUp");
                byte[] sent = new byte[12];
                for (Int32 i = 0; i < sent.Length; i++)
                    sent[i] = (byte)other.ReadByte();
                Assert.Equal(new byte[] { 0xAA, 0x4B, 2, 0, 0, 1, 0xAA, 0x4B, 2, 0, 0, 0 }, sent);
                form.buttonConnect.PerformClick();
                // Disconnect joins the RX thread, which joins the TX thread, so both have ended
                // when PerformClick returns.
                Assert.False(Form1.COM_Threads_Enable || form.RxThread.IsAlive || form.TxThread.IsAlive);
                Mouse(form.keys[0], "OnMouseDown");
                Assert.Equal(0, form.TX.GetSize());//nothing is queued while disconnected
                socat.Kill();
            }
        }

        [Fact]
        public void APortThatCannotBeOpenedStaysDisconnected()
        {
            // SerialPort rejects the empty name and cannot open the missing path; either way the
            // connect handler catches the exception.
            foreach (String name in new[] { "", "/dev/eldetor-no-such-port" })
                using (Form1 form = Connected(name))
                {
                    Assert.NotEqual("", form.labelStatus.Text);
                    Assert.Null(form.port);
                    Assert.False(Form1.COM_Threads_Enable);
                }
        }

        [Fact]
        public void StepSkipsNoiseDropsUnknownTypesWaitsForTheRestAndLightsTheLampsOfOut()
        {
            using (Form1 form = new Form1(new String[0]))
            {
                // 1 and 2 are noise; 0xAA 'X' is rejected by type, and 'X', 0, 0 then go as noise;
                // the 'O' frame has one of its two payload bytes, so 5 bytes remain.
                Feed(form, 1, 2, 0xAA, (byte)'X', 0, 0, 0xAA, (byte)'O', 2, 0, 0x41);
                Assert.Equal(5, form.RX.GetSize());//the 'O' frame waits for its second byte
                // The second byte completes the frame, setting Out to 0x41 and emptying RX.
                Feed(form, 0);
                Assert.Equal(0, form.RX.GetSize());
                //LED_RED and HEATING only
                Assert.Equal(new[] { true, false, false, true, false }, Array.ConvertAll(form.lamps, l => l.BackColor != Color.DimGray));
            }
        }

        [Fact]
        public void ScreenFrameDrawsZoomedPixelsInvertedOrTurned()
        {
            using (Form1 form = new Form1(new String[0]))
            {
                // Two pages of 132 bytes cover rows 0 to 15 of the 132x32 screen.
                byte[] frame = new byte[4 + 3 + 264];//two pages of 132 bytes
                // Length 3 + 264 = 267, sent as 11 + 1 * 256.
                frame[0] = 0xAA; frame[1] = (byte)'S'; frame[2] = 3 + 264 - 256; frame[3] = 1;
                frame[5] = 132; frame[6] = 32;
                // Page 1, column 1, bit 1 is pixel (1, 9).
                frame[7 + 1 + 132] = 1 << 1;//pixel (1, 9)
                foreach (Int32 flags in new[] { 0, 2, 1 })//plain, Inverse, Orientation
                {
                    frame[4] = (byte)flags;
                    Feed(form, frame);
                    Bitmap bmp = (Bitmap)form.pictureBoxScreen.Image;
                    // 132x32 at a zoom of 3 on each axis gives 396x96.
                    Assert.Equal(new Size(396, 96), bmp.Size);
                    // Orientation moves (1, 9) to (131 - 1, 31 - 9) = (130, 22).
                    Int32 x = flags == 1 ? 130 : 1, y = flags == 1 ? 22 : 9;
                    // Samples one point inside the 3x3 dot and the point just right of it, which
                    // belongs to the next column.
                    Color[] seen = { bmp.GetPixel(x * 3 + 2, y * 3 + 2), bmp.GetPixel(x * 3 + 3, y * 3) };//the pixel, its neighbour
                    // Inverse swaps the colors of dot and background, so the pair is reversed
                    // before the shared check.
                    if (flags == 2)
                        Array.Reverse(seen);
                    Assert.Equal(new[] { Color.Black.ToArgb(), Color.GreenYellow.ToArgb() }, Array.ConvertAll(seen, c => c.ToArgb()));
                }
            }
        }

        [Fact]
        public void TextFrameShowsTheBoxAndTheTimeOutResetsTheDeviceAndHidesIt()
        {
            using (Process socat = Cable("/tmp/eldetor-test-c", "/tmp/eldetor-test-d"))
            using (Form1 form = Connected("/tmp/eldetor-test-c"))
            {
                // The text frame shows the box; the 'O' frame sets Out to 0, so the later 0xFFFF
                // can only come from the time-out.
                Feed(form, 0xAA, (byte)'T', 2, 0, (byte)'h', (byte)'i', 0xAA, (byte)'O', 2, 0, 0, 0);
                Assert.True(form.richTextBox1.Visible);
                Assert.Equal("hi", form.richTextBox1.Text);
                // Moves the last frame more than TimeOut seconds into the past, so the next Step
                // declares no answer.
                form.LastFrame = DateTime.Now.AddSeconds(-form.device.TimeOut - 1);
                form.Step();
                Assert.False(form.richTextBox1.Visible);
                Assert.Equal(0xffffu, form.device.Out);
                Assert.Equal("No answer from the device", form.labelStatus.Text);
                // Disconnects while the relay is still running, so the threads end on a port that
                // is still open.
                form.buttonConnect.PerformClick();
                socat.Kill();
            }
        }
    }//end of class
}//end of namespace
