/*
 * Checks that checkPort accepts every name SerialPort lists and rejects an unknown one. It also
 * checks that SysComVO takes the COM name from a device description, the first one when an arrow
 * names two.
 */
using System.Collections;
using System.IO.Ports;
using Valvobex.utils;
using Valvobex.utils.vo;
using Xunit;

namespace Valvobex.Tests
{
    // J18 serial ports and hardware
    public class DeviceUtilsTests
    {
        [Fact]
        public void checksPortsAndSortsComNames()
        {
            foreach (string port in SerialPort.GetPortNames())
                Assert.True(DeviceUtils.checkPort(port));
            Assert.False(DeviceUtils.checkPort("COM_NONE"));

            SysComVO ch340 = new SysComVO("USB-SERIAL CH340 (COM3)");
            Assert.Equal("COM3", ch340.getCom());
            // ToString puts the COM name first, and that lets StrComparer order the list by it.
            Assert.Equal("COM3 USB-SERIAL CH340 ", ch340.ToString());
            Assert.Equal("COM4", new SysComVO("Port (COM4->COM5)").getCom());
            Assert.Equal("COM9", new SysComVO("COM9").getCom());

            ArrayList list = new ArrayList { ch340, new SysComVO("Modem (COM1)"), new SysComVO("Bluetooth (COM2)") };
            list.Sort(new StrComparer());
            Assert.Equal(new[] { "COM1", "COM2", "COM3" }, new[] { ((SysComVO)list[0]).getCom(), ((SysComVO)list[1]).getCom(), ((SysComVO)list[2]).getCom() });
        }
    }
}
