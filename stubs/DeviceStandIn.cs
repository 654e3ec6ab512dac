// Stand-in for the device that EldeTor mirrors: 'K' frames in on standard input, frames out on
// standard output (README.md). An 8x8 cursor cell (16 columns x 4 rows), a level from 0 to 3.
using System;
using System.IO;
using System.Text;
using System.Threading;

class DeviceStandIn
{
    static Stream output = Console.OpenStandardOutput();
    static Int32 column, row, level;
    static Boolean inverse, orientation;
    static UInt32 key;

    static void Send(char type, byte[] payload)
    {
        lock (output)
        {
            output.Write(new byte[] { 0xAA, (byte)type, (byte)payload.Length, (byte)(payload.Length >> 8) }, 0, 4);
            output.Write(payload, 0, payload.Length);
            output.Flush();
        }
    }

    static void SendState()
    {
        lock (output)
        {
            byte[] screen = new byte[3 + 132 * 4];//pixel (x, y) is bit y % 8 of byte x + (y / 8) * 132
            screen[0] = (byte)((orientation ? 1 : 0) | (inverse ? 2 : 0));
            screen[1] = 132;
            screen[2] = 32;
            for (Int32 x = 0; x < 8; x++)
                screen[3 + column * 8 + x + row * 132] = 0xFF;
            Send('S', screen);
            UInt32 outputs = 0x20;//BACKLIGHT
            if (level >= 1) outputs |= 0x04;//LED_GREEN
            if (level >= 2) outputs |= 0x02;//LED_YELLOW
            if (level == 3) outputs |= 0x01 | 0x40;//LED_RED, HEATING
            if (key != 0) outputs |= 0x80;//SPEAKER
            Send('O', new byte[] { (byte)outputs, (byte)(outputs >> 8) });
        }
    }

    static void Main()
    {
        new Thread(() => { while (true) { SendState(); Thread.Sleep(1000); } }) { IsBackground = true }.Start();
        BinaryReader input = new BinaryReader(Console.OpenStandardInput());
        while (true)
        {
            if (input.ReadByte() != 0xAA)//EndOfStreamException ends the stand-in with its input
                continue;
            byte type = input.ReadByte();
            byte[] payload = input.ReadBytes(input.ReadUInt16());
            if (type != 'K' || payload.Length != 2)
                continue;
            lock (output)
            {
                UInt32 k = (UInt32)(payload[0] | (payload[1] << 8));
                UInt32 down = k & ~key;
                key = k;
                if ((down & 0x04) != 0) row = Math.Max(row - 1, 0);//up
                if ((down & 0x08) != 0) row = Math.Min(row + 1, 3);//down
                if ((down & 0x10) != 0) column = Math.Max(column - 1, 0);//left
                if ((down & 0x20) != 0) column = Math.Min(column + 1, 15);//right
                if ((down & 0x40) != 0) level = Math.Min(level + 1, 3);//+
                if ((down & 0x80) != 0) level = Math.Max(level - 1, 0);//-
                if ((down & 0x01) != 0) inverse = !inverse;//OK
                if ((down & 0x100) != 0) orientation = !orientation;//MENU
                if ((down & 0x02) != 0)//ESC
                    Send('T', Encoding.ASCII.GetBytes("Cursor column " + column + ", row " + row + ", level " + level + "\n"));
                SendState();
            }
        }
    }
}
