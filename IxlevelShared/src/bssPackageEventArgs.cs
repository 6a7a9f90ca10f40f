/*
 * Event arguments for socket traffic: one carries a received package's command, JSON, protocol
 * version and success flag, the other a new connection's IP address; both name the socket and its
 * id.
 */
using System;
using System.Net.Sockets;

namespace IxlevelShared
{
    public class bssPackageEventArgs : System.EventArgs
    {
        public Socket handler;
        public string Command;
        public string Json;
        public bool Success;
        public int ProtocolVersion;
        public int SocketId;
    }
    public class bssConnectionEventArgs : System.EventArgs
    {
        public Socket handler;
        public string IpAdress;
        public int SocketId;
    }
}
