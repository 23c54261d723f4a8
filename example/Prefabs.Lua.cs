using LuaInterface;

// The game's Lua state, with the Lua bindings.
public static partial class Prefabs
{
    // Creates the game's Lua state (the one MsgManager.BroadcastToLua calls into) with the game's
    // C# types bound.
    public static LuaState CreateLuaState()
    {
        LuaState L = new LuaState();
        LuaBinder.Bind(L);
        return L;
    }
}
