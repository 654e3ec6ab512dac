using System;

namespace EldeTor
{
    /// <summary>
    /// Same one-slot-empty ring as FIFO, holding at most Size-1 bytes, with an added Get() that
    /// consumes.
    /// </summary>
    public class FIFO2
    {
        private Int32 W = 0;
        private Int32 R = 0;
        private Int32 Size = 0;
        private byte[] BUF;
        public bool status;
        //-----------------------
        public FIFO2(Int32 size)
        {
            Size = size;
            BUF = new byte[Size];
            for (Int32 i = 0; i < Size; i++)//init buffer
                BUF[i] = 0;
            W = R = 0;
            // Neither Reset nor ResetIndex clears status.
            status = false;
        }
        //-----------------------
        public void Reset()//destroy all cells and reset FIFO
        {
            for (Int32 i = 0; i < Size; i++)//init buffer
                BUF[i] = 0;
            W = R = 0;
        }
        //-----------------------
        public void ResetIndex()//reset FIFO indexes only
        {
            // The old bytes stay in BUF; only the indexes restart.
            W = R = 0;
        }
        //-----------------------
        public void Add(byte value)//add value into FIFO
        {
            Int32 i = (W + 1) % Size;
            if (i != R)
            {
                BUF[W] = value;
                W = i;
            }
        }
        //-----------------------
        public byte Get()//get value of cells
        {
            // An empty buffer returns 0, which a caller cannot tell from a stored zero byte, so
            // check GetSize first.
            if (R == W) return 0;
            byte retval = BUF[R];
            if (R < Size-1)
                R++;
            else
                R = 0;
            return (retval);
        }
        //-----------------------
        public byte Get(int i)//get value of cell
        {
            if (i >= GetSize())
                return 0;
            return (BUF[(R + i) % Size]);
        }
        //-----------------------
        public Int32 GetSize()//get number of processed cell
        {
            if (W >= R) return (W - R);
            else return (Size - R + W);
        }
        //-----------------------
        public void Erase()//delete 1 cell
        {
            if (R != W)
                R = (R + 1) % Size;
        }
    }//end of class
}//end of namespace
