using LuaInterface;

/// <summary>
/// Registers this game's bound C# types into a Lua state.
/// </summary>
public static class LuaBinder
{
    public static void Bind(LuaState L)
    {
        ButtonSoundTypeWrap.Register(L);
        LYButtonGroupWrap.Register(L);
        MyFontAnimationWrap.Register(L);
        OnDragHandleWrap.Register(L);
    }
}
