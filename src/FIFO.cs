using System;

namespace EldeTor
{
    /// <summary>
    /// Ring buffer that keeps one slot empty to tell full from empty, so it holds at most Size-1
    /// bytes. Size must be positive, or the modulo throws.
    /// </summary>
    public class FIFO
    {
        private Int32 W = 0;
        private Int32 R = 0;
        private Int32 Size = 0;
        private byte[] BUF;
        //-----------------------
        public FIFO(Int32 size)
        {
            Size = size;
            BUF = new byte[Size];
            for (Int32 i = 0; i < Size; i++)//init buffer
                BUF[i] = 0;
            W = R = 0;
        }
        //-----------------------
        public void Reset()//destroy all cells and reset FIFO
        {
            for (Int32 i = 0; i < Size; i++)//init buffer
                BUF[i] = 0;
            W = R = 0;
        }
        //-----------------------
        public void Add(byte value)//add value into FIFO
        {
            Int32 i = (W + 1) % Size;
            // When the buffer is full, the byte is dropped without notice.
            if (i != R)
            {
                BUF[W] = value;
                W = i;
            }
        }
        //-----------------------
        public byte Get(int i)   //get value of cell
        {
            if (i >= GetSize())
                return 0;
            return (BUF[(R + i) % Size]);
        }
        //-----------------------
        public void Erase()//delete 1 cell
        {
            if (R != W)
                R = (R + 1) % Size;
        }
        //-----------------------
        public void Erase(Int32 Count)//delete a number of cells
        {
            // A count larger than the stored bytes empties the buffer instead of moving R past W.
            if (Count > GetSize())
                R = W;
            else
                R = (R + Count) % Size;
        }
        //-----------------------
        public Int32 GetSize()//get pocessed cell numbers
        {
            // Example of a wrapped buffer: Size 8, R 6 and W 2 give 8-6+2 = 4 bytes.
            if (W >= R) return (W - R);
            else return (Size - R + W);
        }
        //-----------------------
        public Int32 GetFreeBufferSize()//get free cell numbers
        {
            if (R > W) return (R - W - 1);
            else return (Size - W + R - 1);
        }
    }//end of class
}//end of namespace
