using System;
using LuaInterface;
using UnityEngine;

/// <summary>
/// Makes C# delegates that call a Lua function (with the self table first when one is given).
/// </summary>
public static class DelegateFactory
{
    public static Delegate CreateDelegate(Type t, LuaFunction func, LuaTable self = null)
    {
        if (t == typeof(MyFontAnimation.AnimationOver))
            return new MyFontAnimation.AnimationOver(() => func.Call(Args(self)));
        if (t == typeof(Action<string, Transform, Vector2>))
            return new Action<string, Transform, Vector2>((name, trans, pos) => func.Call(Args(self, name, trans, pos)));
        throw new ArgumentException("no delegate from a Lua function for " + t);
    }

    private static object[] Args(LuaTable self, params object[] args)
    {
        if (self == null)
            return args;
        object[] with_self = new object[args.Length + 1];
        with_self[0] = self;
        args.CopyTo(with_self, 1);
        return with_self;
    }
}
