using System.Net.Sockets;
using System.Text;

/// <summary>
/// Sends a log line as one UDP datagram to the log address on this machine (port Const.s_log_port).
/// </summary>
public class UDPSender
{
    public static void sendMessage(string message)
    {
        byte[] data = Encoding.UTF8.GetBytes(message);
        using (UdpClient client = new UdpClient())
        {
            client.Send(data, data.Length, "127.0.0.1", Const.s_log_port);
        }
    }
}
