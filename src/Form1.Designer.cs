using System;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTor
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;
        internal ComboBox comboBoxPort;
        internal Button buttonConnect;
        internal PictureBox pictureBoxRXD;
        internal PictureBox pictureBoxTXD;
        internal PictureBox pictureBoxScreen;
        internal Label[] lamps = new Label[5];//red, yellow, green, heating, speaker
        internal Button[] keys = new Button[9];//OK, ESC, up, down, left, right, +, -, MENU
        internal RichTextBox richTextBox1;
        internal Label labelStatus;
        private Timer timer1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        //-----------------------
        private void InitializeComponent()
        {
            String[] lampNames = { "Red", "Yellow", "Green", "Heating", "Speaker" };
            String[] keyNames = { "OK", "ESC", "Up", "Down", "Left", "Right", "+", "-", "MENU" };
            components = new System.ComponentModel.Container();
            comboBoxPort = new ComboBox();
            comboBoxPort.SetBounds(12, 16, 160, 21);
            buttonConnect = new Button();
            buttonConnect.SetBounds(180, 8, 40, 40);
            buttonConnect.Click += new EventHandler(buttonConnect_Click);
            pictureBoxRXD = new PictureBox();
            pictureBoxRXD.SetBounds(230, 20, 16, 16);
            pictureBoxTXD = new PictureBox();
            pictureBoxTXD.SetBounds(252, 20, 16, 16);
            pictureBoxScreen = new PictureBox();
            pictureBoxScreen.Location = new Point(12, 56);
            for (Int32 i = 0; i < lamps.Length; i++)
            {
                lamps[i] = new Label();
                lamps[i].Text = lampNames[i];
                lamps[i].TextAlign = ContentAlignment.MiddleCenter;
                lamps[i].SetBounds(12 + i * 80, 162, 76, 22);
            }
            for (Int32 i = 0; i < keys.Length; i++)
            {
                keys[i] = new Button();
                keys[i].Text = keyNames[i];
                keys[i].SetBounds(12 + i * 44, 192, 42, 28);
            }
            richTextBox1 = new RichTextBox();
            richTextBox1.SetBounds(12, 228, 396, 80);
            richTextBox1.Visible = false;
            labelStatus = new Label();
            labelStatus.SetBounds(12, 316, 396, 20);
            timer1 = new Timer(components);
            timer1.Interval = 50;
            timer1.Tick += new EventHandler(timer1_Tick);
            timer1.Enabled = true;
            Controls.AddRange(new Control[] { comboBoxPort, buttonConnect, pictureBoxRXD, pictureBoxTXD, pictureBoxScreen, richTextBox1, labelStatus });
            Controls.AddRange(lamps);
            Controls.AddRange(keys);
            ClientSize = new Size(420, 344);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Text = "EldeTor";
        }
    }//end of class
}//end of namespace
