/// <summary>
/// The game's settings: the meta version of the saved config and the game server's URLs (on this machine).
/// </summary>
public class Const
{
    public const string META_VERSION = "1.0.0";

    // Port of the game server; GAME_SERVER_PORT overrides it.
    public static int s_server_port = int.Parse(System.Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "18765");
    // Port that UDPSender sends its log datagrams to; GAME_LOG_PORT overrides it.
    public static int s_log_port = int.Parse(System.Environment.GetEnvironmentVariable("GAME_LOG_PORT") ?? "18766");

    public static string s_server_url { get { return "http://127.0.0.1:" + s_server_port + "/game"; } }
    public static string s_iap_url { get { return "http://127.0.0.1:" + s_server_port + "/iap"; } }
}
