using System;
using Xunit;

namespace EldeTor.Tests
{
    public class FifoTests
    {
        [Fact]
        public void FIFO_WrapsAroundAndDropsTheNewByteWhenFull()
        {
            FIFO f = new FIFO(4);
            f.Add(1); f.Add(2); f.Add(3);
            f.Add(4);//full: dropped
            Assert.Equal(3, f.GetSize());
            f.Erase(2);
            f.Add(5); f.Add(6);//W wraps past the end
            Assert.Equal(new byte[] { 3, 5, 6 }, new[] { f.Get(0), f.Get(1), f.Get(2) });
            f.Erase(10);//more than stored
            Assert.Equal(0, f.GetSize());
            f.Add(7);
            Assert.Equal(7, f.Get(0));
        }

        [Fact]
        public void FIFO2_GetConsumesAndReturnsZeroWhenEmpty()
        {
            FIFO2 f = new FIFO2(3);
            f.Add(8); f.Add(9); f.Add(10);//full: 10 dropped
            Assert.Equal(8, f.Get());
            f.Add(11);//wraps
            Assert.Equal(9, f.Get());
            Assert.Equal(11, f.Get());
            Assert.Equal(0, f.Get());
            Assert.Equal(0, f.GetSize());
        }

        [Fact]
        public void InitDevice_ResetsStateAndKeepsDataTimeOutAndZoom()
        {
            Device d = new Device();
            d.Refresh = d.Orientation = d.Inverse = d.ShowRichBox = true;
            d.DataSize = 5; d.Out = 1; d.Key = d.HW_KEY_MENU; d.ScreenSizeX = 10; d.ScreenSizeY = 8;
            d.Data[0] = 0x55; d.TimeOut = 3; d.SCREEN_ZOOM_X = 2;
            d.InitDevice();
            Assert.False(d.Refresh || d.Orientation || d.Inverse || d.ShowRichBox);
            Assert.Equal(new object[] { 0u, 0xffffu, d.HW_NO_KEY, 132, 32 }, new object[] { d.DataSize, d.Out, d.Key, d.ScreenSizeX, d.ScreenSizeY });
            Assert.Equal(new object[] { (byte)0x55, 3, 2, 3 }, new object[] { d.Data[0], d.TimeOut, d.SCREEN_ZOOM_X, d.SCREEN_ZOOM_Y });
        }
    }//end of class
}//end of namespace
