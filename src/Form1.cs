using System;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace EldeTor
{
    /// <summary>
    /// Main window: mirrors the device's screen, lamps and keys over the serial port.
    /// </summary>
    public partial class Form1 : Form
    {
        public static Boolean COM_Theards_Enable;
        internal Device device = new Device();
        internal FIFO RX = new FIFO(4 * (Int32)Device.DATA_MAX_SIZE);//RX thread -> window
        internal FIFO2 TX = new FIFO2(1024);//window -> TX thread
        internal SerialPort port;//null while disconnected
        internal Thread RxThread, TxThread;
        private volatile Boolean RxStatus;//set by the RX thread when bytes came in
        //-----------------------
        public Form1(string[] args)
        {
            InitializeComponent();
            Icon = Properties.Resources.EldeTor;
            comboBoxPort.Items.AddRange(SerialPort.GetPortNames());
            if (args.Length > 0)
            {
                comboBoxPort.Items.Add(args[0]);
                comboBoxPort.Text = args[0];
            }
            buttonConnect.Image = Properties.Resources.Connect;
            pictureBoxRXD.Image = Properties.Resources.iRXD_off;
            pictureBoxTXD.Image = Properties.Resources.iTXD_off;
            pictureBoxScreen.Size = new Size(device.ScreenSizeX * device.SCREEN_ZOOM_X, device.ScreenSizeY * device.SCREEN_ZOOM_Y);
            richTextBox1.Visible = device.ShowRichBox;
        }
        //-----------------------
        private void buttonConnect_Click(object sender, EventArgs e)
        {
            if (port != null)
            {
                COM_Theards_Enable = false;
                RxThread.Join();//the RX thread waits for the TX thread and closes the port
                port = null;
                device.InitDevice();
                buttonConnect.Image = Properties.Resources.Connect;
                labelStatus.Text = "Disconnected";
                return;
            }
            try
            {
                port = new SerialPort(comboBoxPort.Text, 115200, Parity.None, 8, StopBits.One);
                port.ReadTimeout = 100;
                port.Open();
            }
            catch (Exception ex)
            {
                port = null;
                labelStatus.Text = ex.Message;
                return;
            }
            COM_Theards_Enable = true;
            SerialPort p = port;
            TxThread = new Thread(() => TxLoop(p));
            RxThread = new Thread(() => RxLoop(p));
            TxThread.Start();
            RxThread.Start();
            buttonConnect.Image = Properties.Resources.Disconnect;
            labelStatus.Text = "Connected to " + p.PortName;
        }
        //-----------------------
        private void RxLoop(SerialPort p)
        {
            byte[] buf = new byte[256];
            while (COM_Theards_Enable)
            {
                try
                {
                    Int32 n = p.Read(buf, 0, buf.Length);
                    for (Int32 i = 0; i < n; i++)
                        RX.Add(buf[i]);
                    RxStatus = true;
                }
                catch (TimeoutException) { }//nothing came
            }
            TxThread.Join();
            p.Close();
        }
        //-----------------------
        private void TxLoop(SerialPort p)
        {
            while (COM_Theards_Enable)
            {
                if (TX.GetSize() > 0)
                {
                    byte[] buf = new byte[TX.GetSize()];
                    for (Int32 i = 0; i < buf.Length; i++)
                        buf[i] = TX.Get();
                    p.Write(buf, 0, buf.Length);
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
        internal void Step()//one timer tick: RXD/TXD lamps, then the whole frames in RX
        {
            pictureBoxRXD.Image = port == null ? Properties.Resources.iRXD_off : RxStatus ? Properties.Resources.iRXD_red : Properties.Resources.iRXD_black;
            pictureBoxTXD.Image = port == null ? Properties.Resources.iTXD_off : TX.status ? Properties.Resources.iTXD_red : Properties.Resources.iTXD_black;
            RxStatus = TX.status = false;
            while (RX.GetSize() > 0)
            {
                if (RX.Get(0) != 0xAA)
                {
                    RX.Erase();//noise before a frame
                    continue;
                }
                if (RX.GetSize() < 4)
                    break;
                byte type = RX.Get(1);
                Int32 length = RX.Get(2) | (RX.Get(3) << 8);
                if ((type != 'S' && type != 'O' && type != 'T') || length > Device.DATA_MAX_SIZE + 3)
                {
                    RX.Erase();//drop the 0xAA
                    continue;
                }
                if (RX.GetSize() < 4 + length)
                    break;//wait for the rest
                byte[] payload = new byte[length];
                for (Int32 i = 0; i < length; i++)
                    payload[i] = RX.Get(4 + i);
                RX.Erase(4 + length);
            }
        }
    }//end of class
}//end of namespace
