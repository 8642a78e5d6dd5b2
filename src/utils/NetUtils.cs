/*
 * Network helpers: checks dotted IPv4 text, lists this host's IPv4 addresses, collects the local
 * ports that are in use, and makes random MAC-style strings.
 */
using System;
using System.Net;

using System.Collections;
using System.Collections.Generic;

using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Valvobex.utils
{
	public class NetUtils
	{
        /// <summary>
        /// One shared Random, so quick successive calls do not repeat a seed.
        /// </summary>
        static System.Random rand = new Random();
        
        public static bool isValidIP(string ip){
            if(ip == null || ip.Length == 0) return false;
            string[] arr=ip.Split('.');


            if(arr != null && arr.Length == 4){
                int v = 0;
                foreach(string s in arr){ 
                    if(!int.TryParse(s,out v)) return false;
                    if(v < 0 || v > 255) return false;
                }

                return true;
            }
            return false;
        }

        public static ArrayList GetLocalIp()
        {
            ArrayList list = new ArrayList();
            String strHostName = Dns.GetHostName();
            IPHostEntry iphostentry = Dns.GetHostEntry(strHostName);
            foreach (IPAddress ipaddress in iphostentry.AddressList)
            {
                // Only IPv4 addresses are listed; IPv6 addresses are left out.
                if (ipaddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    list.Add(ipaddress.ToString());
                }
            }

            return list;
        }

        //返回端口列表
        public static IList portIsUsed() 
        {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] tcpListeners = properties.GetActiveTcpListeners();
            IPEndPoint[] udpListeners = properties.GetActiveUdpListeners();
            TcpConnectionInformation[] tcpConnections = properties.GetActiveTcpConnections();

            // Ports from TCP listeners, UDP listeners and TCP connections go into one list, so a
            // port can appear more than once.
            IList ports_arr = new ArrayList();

            foreach (IPEndPoint point in tcpListeners)
                ports_arr.Add(point.Port);
            foreach (IPEndPoint point in udpListeners)
                ports_arr.Add(point.Port);
            foreach (TcpConnectionInformation connection in tcpConnections)
                ports_arr.Add(connection.LocalEndPoint.Port);

            return ports_arr;

           
        
        }
        //返回随机MAC
        public static string getRandomMAC() {
            string str = "";
            for (int i = 0; i < 6; ++i)
            {
                // The first octet is always "00" and the other five are two random uppercase hex
                // digits each, for example "00:3F:A0:1B:C2:7D".
                if (i == 0)
                {
                    str += "00";
                }
                else
                {
                    str += ":" ;
                    str += rand.Next(0,16).ToString("X");
                    str += rand.Next(0, 16).ToString("X");
                }
            }
            return str;
        }


	}
}
