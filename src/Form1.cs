/*
 * Mirrors a serial device in a window. A receive thread copies raw port bytes into RX, and the 50
 * ms timer calls Step, which cuts 0xAA-framed 'S' (screen), 'O' (outputs) and 'T' (text) messages
 * out of RX into device state and redraws. Key buttons turn into 'K' frames in TX, which a
 * transmit thread writes to the port. A frame is 0xAA, a type byte, a 16-bit little-endian length,
 * then the payload. Clearing the static COM_Threads_Enable stops both threads, and if no whole
 * frame arrives for device.TimeOut seconds the device state is reset.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EldeTor.Properties;

namespace EldeTor
{
    /// <summary>
    /// Main window: mirrors the device's screen, lamps and keys over the serial port.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Static, so every Form1 shares it; both thread loops test it on each pass, and clearing
        /// it is the only way they end.
        /// </summary>
        public static Boolean COM_Threads_Enable;
        internal Device device = new Device();
        /// <summary>
        /// Written by the RX thread and read by Step; four maximum-size screen payloads fit, so
        /// several frames can pile up between ticks.
        /// </summary>
        internal FIFO RX = new FIFO(4 * (Int32)Device.DATA_MAX_SIZE);//RX thread -> window
        internal FIFO2 TX = new FIFO2(1024);//window -> TX thread
        /// <summary>
        /// Also serves as the connected flag: SendKey, the RXD/TXD icons and the time-out all test
        /// it.
        /// </summary>
        internal SerialPort port;//null while disconnected
        internal Thread RxThread, TxThread;
        /// <summary>
        /// Written on the RX thread and read and cleared on the UI thread, hence volatile.
        /// </summary>
        private volatile Boolean RxStatus;//set by the RX thread when bytes came in
        /// <summary>
        /// Set at connect as well, so the time-out counts from the moment of connecting until a
        /// frame arrives.
        /// </summary>
        internal DateTime LastFrame;
        /// <summary>
        /// Keeps the time-out from resetting the device again on every tick; a good frame or a
        /// disconnect clears it.
        /// </summary>
        private Boolean NoAnswer;//the time-out has reset the device
        //-----------------------
        public Form1(string[] args)
        {
            InitializeComponent();
            Icon = Resources.EldeTor;
            comboBoxPort.Items.AddRange(SerialPort.GetPortNames());
            // A name given on the command line is added even if GetPortNames did not list it, and
            // it becomes the selected text.
            if (args.Length > 0)
            {
                comboBoxPort.Items.Add(args[0]);
                comboBoxPort.Text = args[0];
            }
            buttonConnect.Image = Resources.Connect;
            // Order must match keyNames in InitializeComponent: OK, ESC, Up, Down, Left, Right, +,
            // -, MENU.
            UInt32[] keyMasks = { device.HW_KEY_OK, device.HW_KEY_ESC, device.HW_KEY_UP, device.HW_KEY_DOWN, device.HW_KEY_LEFT,
                device.HW_KEY_RIGHT, device.HW_KEY_PLUS, device.HW_KEY_MINUS, device.HW_KEY_MENU };
            for (Int32 i = 0; i < keys.Length; i++)
            {
                // Declared inside the loop body, so each lambda captures its own mask instead of
                // the shared loop counter.
                UInt32 mask = keyMasks[i];
                // Press sets the key's bit and release clears it, so several held keys add up;
                // MENU pressed then released sends key 0x0100, then 0x0000.
                keys[i].MouseDown += (s, e) => SendKey(device.Key | mask);
                keys[i].MouseUp += (s, e) => SendKey(device.Key & ~mask);
            }
            // Draws the initial screen at once, before the timer's first tick.
            device.Refresh = true;
            Step();
        }
        //-----------------------
        private void SendKey(UInt32 key)//queues a 'K' frame while connected
        {
            // The key state is kept even while disconnected; only the frame is skipped.
            device.Key = key;
            // Sends 0xAA, 'K', length 2 as low and high bytes, then the key's low and high bytes;
            // key 0x0100 gives AA 4B 02 00 00 01.
            if (port != null)
                foreach (byte b in new byte[] { 0xAA, (byte)'K', 2, 0, (byte)key, (byte)(key >> 8) })
                    TX.Add(b);
        }
        //-----------------------
        private void buttonConnect_Click(object sender, EventArgs e)
        {
            if (port != null)
            {
                COM_Threads_Enable = false;
                // The flag is cleared first, so RxLoop leaves within its 100 ms read time-out;
                // Join then blocks until it has joined the TX thread and closed the port.
                RxThread.Join();//the RX thread waits for the TX thread and closes the port
                port = null;
                NoAnswer = false;
                // Refresh must be set after InitDevice, which clears it, or the blank screen would
                // not be redrawn.
                device.InitDevice();
                device.Refresh = true;
                buttonConnect.Image = Resources.Connect;
                labelStatus.Text = "Disconnected";
                return;
            }
            try
            {
                // 115200 baud, 8 data bits, no parity, one stop bit; an empty or unknown name
                // throws here or on Open and is caught below.
                port = new SerialPort(comboBoxPort.Text, 115200, Parity.None, 8, StopBits.One);
                // Lets Read give up every 100 ms so RxLoop can notice the cleared flag.
                port.ReadTimeout = 100;
                port.Open();
            }
            catch (Exception ex)
            {
                // The form stays disconnected, and the exception message becomes the status.
                port = null;
                labelStatus.Text = ex.Message;
                return;
            }
            // Must be set before the threads start, or their loops would end at once.
            COM_Threads_Enable = true;
            LastFrame = DateTime.Now;
            // The threads get this local, so setting the field to null on disconnect does not
            // affect them.
            SerialPort p = port;
            TxThread = new Thread(() => TxLoop(p));
            RxThread = new Thread(() => RxLoop(p));
            TxThread.Start();
            RxThread.Start();
            buttonConnect.Image = Resources.Disconnect;
            labelStatus.Text = "Connected to " + p.PortName;
        }
        //-----------------------
        private void RxLoop(SerialPort p)
        {
            byte[] buf = new byte[256];
            while (COM_Threads_Enable)
            {
                try
                {
                    // Returns however many bytes are waiting, up to 256, or throws
                    // TimeoutException after 100 ms of silence.
                    Int32 n = p.Read(buf, 0, buf.Length);
                    for (Int32 i = 0; i < n; i++)
                        RX.Add(buf[i]);
                    RxStatus = true;
                }
                catch (TimeoutException) { }//nothing came
            }
            // Waits for the TX thread before closing, so it never writes to a closed port.
            TxThread.Join();
            p.Close();
        }
        //-----------------------
        private void TxLoop(SerialPort p)
        {
            while (COM_Threads_Enable)
            {
                // Sends everything queued as one write; the size is read once and bytes added
                // meanwhile go on the next pass, and an empty queue sleeps 5 ms instead of
                // spinning.
                if (TX.GetSize() > 0)
                {
                    byte[] buf = new byte[TX.GetSize()];
                    for (Int32 i = 0; i < buf.Length; i++)
                        buf[i] = TX.Get();
                    p.Write(buf, 0, buf.Length);
                    // Lights the TXD icon on the next tick; Step clears it.
                    TX.status = true;//sent
                }
                else
                    Thread.Sleep(5);
            }
        }
        //-----------------------
        private void timer1_Tick(object sender, EventArgs e)
        {
            Step();
        }
        //-----------------------
        internal void Step()//one timer tick: RXD/TXD lamps, the whole frames in RX, the time-out, the mirror
        {
            // Each icon is off with no port, red if bytes moved since the last tick, and black
            // otherwise; the flags are then cleared, so each tick shows only the last 50 ms.
            pictureBoxRXD.Image = port == null ? Resources.iRXD_off : RxStatus ? Resources.iRXD_red : Resources.iRXD_black;
            pictureBoxTXD.Image = port == null ? Resources.iTXD_off : TX.status ? Resources.iTXD_red : Resources.iTXD_black;
            RxStatus = TX.status = false;
            // Each pass drops one byte, removes one whole frame, or breaks to wait for more bytes.
            while (RX.GetSize() > 0)
            {
                // Regains the frame start by dropping bytes one at a time until 0xAA is at the
                // head.
                if (RX.Get(0) != 0xAA)
                {
                    RX.Erase();//noise before a frame
                    continue;
                }
                // The length is not known until the 4-byte header is in.
                if (RX.GetSize() < 4)
                    break;
                byte type = RX.Get(1);
                // Little-endian: bytes 11 and 1 give 11 + 256 = 267.
                Int32 length = RX.Get(2) | (RX.Get(3) << 8);
                // An unknown type or an oversized length means this 0xAA did not start a frame;
                // only that one byte is dropped, so a real frame inside the rejected bytes can
                // still be found.
                if ((type != 'S' && type != 'O' && type != 'T') || length > Device.DATA_MAX_SIZE + 3)
                {
                    RX.Erase();//drop the 0xAA
                    continue;
                }
                // A partial frame stays at the head of RX, and the next tick tries again from the
                // same place.
                if (RX.GetSize() < 4 + length)
                    break;//wait for the rest
                byte[] payload = new byte[length];
                for (Int32 i = 0; i < length; i++)
                    payload[i] = RX.Get(4 + i);
                RX.Erase(4 + length);
                // Only whole, valid frames hold off the time-out.
                LastFrame = DateTime.Now;
                if (NoAnswer)
                {
                    NoAnswer = false;
                    labelStatus.Text = "Connected to " + port.PortName;
                }
                if (type == 'S')
                {
                    // Byte 0 holds the flags (bit 0 orientation, bit 1 inverse), bytes 1 and 2 the
                    // width and height, and the rest the pixel bytes; the length check above keeps
                    // these within DATA_MAX_SIZE.
                    device.Orientation = (payload[0] & 1) != 0;
                    device.Inverse = (payload[0] & 2) != 0;
                    device.ScreenSizeX = payload[1];
                    device.ScreenSizeY = payload[2];
                    device.DataSize = (UInt32)(length - 3);
                    Array.Copy(payload, 3, device.Data, 0, length - 3);
                    device.Refresh = true;
                }
                else if (type == 'O')
                {
                    // Little-endian again: payload 0x41, 0x00 gives Out 0x41.
                    device.Out = (UInt32)(payload[0] | (payload[1] << 8));
                    // The backlight bit changes the screen's background, so a redraw is needed.
                    device.Refresh = true;//BACKLIGHT
                }
                else
                {
                    // The text box stays visible from here until InitDevice clears ShowRichBox.
                    device.ShowRichBox = true;
                    richTextBox1.AppendText(Encoding.ASCII.GetString(payload));
                }
            }
            // Fires once per silence, only while connected, after more than device.TimeOut seconds
            // without a whole frame.
            if (port != null && !NoAnswer && (DateTime.Now - LastFrame).TotalSeconds > device.TimeOut)
            {
                NoAnswer = true;
                // Per the FIFO tests, InitDevice sets Out to 0xFFFF and clears ShowRichBox, so the
                // lamps change and the text box hides.
                device.InitDevice();
                device.Refresh = true;
                labelStatus.Text = "No answer from the device";
            }
            if (device.Refresh)
                DrawScreen();
            richTextBox1.Visible = device.ShowRichBox;
            // Order must match lampNames: Red, Yellow, Green, Heating, Speaker; a lamp whose bit
            // is clear in Out turns dim gray.
            UInt32[] masks = { device.LED_RED, device.LED_YELLOW, device.LED_GREEN, device.HEATING, device.SPEAKER };
            Color[] colors = { Color.Red, Color.Yellow, Color.Lime, Color.Orange, Color.DeepSkyBlue };
            for (Int32 i = 0; i < lamps.Length; i++)
                lamps[i].BackColor = (device.Out & masks[i]) != 0 ? colors[i] : Color.DimGray;
        }
        //-----------------------
        private void DrawScreen()//pixel (x, y) is bit y % 8 of Data[x + (y / 8) * ScreenSizeX]
        {
            // The size comes from the last 'S' frame, or 132x32 after InitDevice, and each device
            // pixel becomes a zx by zy rectangle.
            Int32 w = device.ScreenSizeX, h = device.ScreenSizeY, zx = device.SCREEN_ZOOM_X, zy = device.SCREEN_ZOOM_Y;
            Color back = (device.Out & device.BACKLIGHT) != 0 ? Color.GreenYellow : Color.Gray;
            Bitmap bmp = new Bitmap(w * zx, h * zy);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Brush dot = new SolidBrush(device.Inverse ? back : Color.Black))
            {
                // Inverse swaps the colors: black background with dots in the backlight color.
                g.Clear(device.Inverse ? Color.Black : back);
                for (Int32 y = 0; y < h; y++)
                    for (Int32 x = 0; x < w; x++)
                    {
                        // Rows come in pages of 8: at width 132, pixel (1, 9) is bit 1 of byte 1 +
                        // 1 * 132 = 133.
                        Int32 i = x + (y / 8) * w;
                        // Pixels past the received data stay background.
                        if (i < device.DataSize && ((device.Data[i] >> (y % 8)) & 1) != 0)
                            g.FillRectangle(dot, x * zx, y * zy, zx, zy);
                    }
            }
            // A 180-degree turn moves (x, y) to (w - 1 - x, h - 1 - y), so (1, 9) on 132x32 lands
            // at (130, 22).
            if (device.Orientation)
                bmp.RotateFlip(RotateFlipType.Rotate180FlipNone);
            pictureBoxScreen.Size = bmp.Size;
            pictureBoxScreen.Image = bmp;
            // Clearing the flag limits redraws to ticks after a change.
            device.Refresh = false;
        }
    }//end of class
}//end of namespace
