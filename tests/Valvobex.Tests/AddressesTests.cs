/*
 * Checks that isValidIP accepts each local address and rejects a three-part, an out-of-range and a
 * non-numeric one. It then checks that a port from getValidPort is free until a loopback listener
 * takes it, after which PortInUse and portIsUsed report it and getValidPort returns a different
 * port.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Valvobex.net.socket.server.utils;
using Valvobex.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J14 addresses and ports
    public class AddressesTests
    {
        [Fact]
        public void checksAddressesAndFindsPortsInUse()
        {
            Assert.True(NetUtils.isValidIP("192.168.1.10"));
            Assert.False(NetUtils.isValidIP("1.2.3"));
            Assert.False(NetUtils.isValidIP("1.2.3.256"));
            Assert.False(NetUtils.isValidIP("1.2.x.4"));
            foreach (string ip in NetUtils.GetLocalIp())
                Assert.True(NetUtils.isValidIP(ip));

            int port = PortUtils.getValidPort();
            Assert.False(RunUtils.PortInUse(port));
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            try
            {
                Assert.True(RunUtils.PortInUse(port));
                Assert.Contains(port, NetUtils.portIsUsed().Cast<int>());
                Assert.NotEqual(port, PortUtils.getValidPort());
            }
            finally
            {
                // Stopping in finally frees the port even when an assertion fails.
                listener.Stop();
            }
        }
    }
}
