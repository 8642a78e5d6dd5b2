/*
 * Hands out rising ports from 1025, skipping ones RunUtils reports busy, wrapping after 65500.
 */
using System.Net.Sockets;
using Valvobex.utils;

namespace Valvobex.net.socket.server.utils
{
	class PortUtils
	{
		private static int _port = 1025;

		public static int getValidPort()
		{
			if (_port > 65500)
				_port = 1025;
			while (RunUtils.PortInUse(_port))
			{
				_port++;
			}
			return _port++;
		}


	}
}
