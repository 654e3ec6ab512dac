/*
 * Unit tests for the two byte queues and the device reset. A FIFO built with size n holds n - 1
 * bytes, drops later ones when full, wraps after erasing, and empties when asked to erase more
 * than it holds. FIFO2's Get consumes bytes and returns 0 once empty. InitDevice clears the shown
 * state but keeps Data, TimeOut and the zoom.
 */
using System;
using Xunit;

namespace EldeTor.Tests
{
    public class FifoTests
    {
        [Fact]
        public void FIFO_WrapsAroundDropsWhenFullAndEraseEmptiesPastTheEnd()
        {
            FIFO f = new FIFO(4);
            f.Add(1); f.Add(2); f.Add(3); f.Add(4);//full: 4 is dropped
            // Leaves only 3; the two new bytes then wrap past the end of the buffer.
            f.Erase(2);
            f.Add(5); f.Add(6);//wraps
            Assert.Equal(new byte[] { 3, 5, 6 }, new[] { f.Get(0), f.Get(1), f.Get(2) });
            // Erasing more than is held empties the queue instead of failing.
            f.Erase(10);
            Assert.Equal(0, f.GetSize());
        }

        [Fact]
        public void FIFO2_GetConsumesAndReturnsZeroWhenEmpty()
        {
            FIFO2 f = new FIFO2(3);
            f.Add(8); f.Add(9); f.Add(10);//full: 10 is dropped
            Assert.Equal(8, f.Get());
            f.Add(11);//wraps
            // The third Get finds the queue empty and returns 0.
            Assert.Equal(new byte[] { 9, 11, 0 }, new[] { f.Get(), f.Get(), f.Get() });
            Assert.Equal(0, f.GetSize());
        }

        [Fact]
        public void InitDevice_ResetsStateAndKeepsDataTimeOutAndZoom()
        {
            Device d = new Device();
            d.Refresh = d.Orientation = d.Inverse = d.ShowRichBox = true;
            d.DataSize = 5; d.Out = 1; d.Key = 1; d.ScreenSizeX = 10; d.ScreenSizeY = 8;
            d.Data[0] = 7; d.TimeOut = 3; d.SCREEN_ZOOM_X = 2;
            d.InitDevice();
            Assert.False(d.Refresh || d.Orientation || d.Inverse || d.ShowRichBox);
            // Out returns to 0xFFFF and the screen to 132x32, while Data[0], TimeOut and the zoom
            // keep their set values.
            Assert.Equal(new object[] { 0u, 0xffffu, 0u, 132, 32, (byte)7, 3, 2 },
                new object[] { d.DataSize, d.Out, d.Key, d.ScreenSizeX, d.ScreenSizeY, d.Data[0], d.TimeOut, d.SCREEN_ZOOM_X });
        }
    }//end of class
}//end of namespace
