/*
 * Keeps one multicast delegate per message name, adds and removes listeners on it, and invokes it
 * on Broadcast; BroadcastToLua instead looks the action up in the main Lua state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// C# listeners by message name, and the call that delivers a message to them.
/// </summary>
public class MsgManager
{
    private static Dictionary<string, Action<Hashtable>> s_listeners = new Dictionary<string, Action<Hashtable>>();

    public static void AddListener(string msg_name, Action<Hashtable> listener)
    {
        Action<Hashtable> listeners;
        s_listeners.TryGetValue(msg_name, out listeners);
        // A missing name gives null, and null plus a listener is just that listener; adding the
        // same listener twice makes it run twice.
        s_listeners[msg_name] = listeners + listener;
    }

    public static void RemoveListener(string msg_name, Action<Hashtable> listener)
    {
        Action<Hashtable> listeners;
        if (s_listeners.TryGetValue(msg_name, out listeners))
        {
            s_listeners[msg_name] = listeners - listener;
        }
    }

    public static void Broadcast(string msg_name, Hashtable msg_param)
    {
        Action<Hashtable> listeners;
        // Removing every listener leaves a null entry, which is why null is checked here.
        if (s_listeners.TryGetValue(msg_name, out listeners) && listeners != null)
        {
            listeners(msg_param);
        }
    }

    /// <summary>
    /// "Module:action" calls Module:action(text) in the game's Lua state where that state has it.
    /// </summary>
    public static void BroadcastToLua(string action, string text)
    {
        string[] names = action.Split(':');
        LuaInterface.LuaTable module = LuaInterface.LuaState.main == null ? null : LuaInterface.LuaState.main.GetTable(names[0]);
        // Anything other than exactly one colon (for example "A:b:c"), or a missing module or
        // function, makes this null, and the call is skipped.
        LuaInterface.LuaFunction func = module == null || names.Length != 2 ? null : module.GetLuaFunction(names[1]);
        if (func != null)
        {
            func.Call(module, text);
        }
    }
}

public class MsgHelper
{
    public static string Action(string module, string action)
    {
        return module + ":" + action;
    }
}
