/*
 * Holds a device's shared state: a 4096-byte data buffer with its used length, screen size and
 * zoom, output and key bit masks, and a timeout. The constructor allocates the zeroed buffer and
 * sets every value. InitDevice resets the flags, sizes, Out and Key to those start values but
 * keeps Data, TimeOut and zoom.
 */
using System;
using System.Windows.Forms;

namespace EldeTor
{
    public class Device
    {
        public const UInt32 DATA_MAX_SIZE = 4096;
        public Boolean Refresh;
        public Boolean Orientation;
        public Boolean Inverse;
        public UInt32 DataSize;
        public UInt32 Out;
        public byte[] Data;
        public Int32 ScreenSizeX;
        public Int32 ScreenSizeY;
        public Int32 RichBoxSizeX;
        public Int32 RichBoxSizeY;
        public int SCREEN_ZOOM_X = 3;
        public int SCREEN_ZOOM_Y = 3;
        public Boolean ShowRichBox;
        public Int32 TimeOut;
        /// <summary>
        /// Each output mask is one bit, so outputs combine with OR; red, green and backlight give
        /// 0x01|0x04|0x20 = 0x25.
        /// </summary>
        public UInt32 LED_RED = 0x01;
        public UInt32 LED_YELLOW = 0x02;
        public UInt32 LED_GREEN = 0x04;
        //--------------------
        public UInt32 BACKLIGHT = 0x20;
        public UInt32 HEATING = 0x40;
        public UInt32 SPEAKER = 0x80;
        //--------------------    
        public UInt32 HW_NO_KEY= 0x00;
        /// <summary>
        /// Keys are distinct bits up to 0x100, so several can be ORed into Key; HW_NO_KEY (0) means
        /// none.
        /// </summary>
        public UInt32 HW_KEY_OK = 0x01;
        public UInt32 HW_KEY_ESC = 0x02;
        public UInt32 HW_KEY_UP = 0x04;
        public UInt32 HW_KEY_DOWN = 0x08;
        public UInt32 HW_KEY_LEFT = 0x10;
        public UInt32 HW_KEY_RIGHT = 0x20;
        public UInt32 HW_KEY_PLUS = 0x40;
        public UInt32 HW_KEY_MINUS = 0x80;
        public UInt32 HW_KEY_MENU = 0x100;
        public UInt32 Key;

        public Device()
        {
            Refresh = false;
            ShowRichBox = false;
            DataSize = 0;
            Out = 0xffff;
            Orientation = false;
            Inverse = false;
            ScreenSizeX = 132; 
            ScreenSizeY = 32;
            Data = new byte[DATA_MAX_SIZE];
            Key = HW_NO_KEY;
            TimeOut = 20;//sec.
            // The buffer is filled only here, never in InitDevice.
            for(Int32 i=0;i<DATA_MAX_SIZE;i++)
                Data[i] = 0x00;
        }

        public void InitDevice()
        {
            Refresh = false;
            ShowRichBox = false;
            DataSize = 0;
            Out = 0xffff;
            Orientation = false;
            Inverse = false;
            ScreenSizeX = 132;
            ScreenSizeY = 32;
            Key = HW_NO_KEY;
        }
    }//end of class
}//end of namespace
