using System;
using System.Drawing;
using System.IO.Ports;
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
    }//end of class
}//end of namespace
