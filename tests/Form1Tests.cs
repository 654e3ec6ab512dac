using System;
using Xunit;

namespace EldeTor.Tests
{
    public class Form1Tests
    {
        [Fact]
        public void PortNameFromArgsIsInThePortBox()
        {
            using (Form1 form = new Form1(new[] { "/dev/ttyUSB0" }))
                Assert.Equal("/dev/ttyUSB0", form.comboBoxPort.Text);
        }
    }//end of class
}//end of namespace
