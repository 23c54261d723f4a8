// The game-server stand-in that purchases and the operate log send to.
public static partial class Prefabs
{
    // Starts the game-server stand-in on 127.0.0.1:Const.s_server_port (once; later calls do nothing).
    public static void StartGameServer()
    {
        GameServer.Start();
    }
}
