/*
 * Exposes the ButtonSoundType enum to Lua as a table with read-only Top and Side values plus an
 * IntToEnum converter, and each getter pushes its value onto the Lua stack.
 */
using System;
using LuaInterface;

public class ButtonSoundTypeWrap
{
	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(ButtonSoundType));
		// The null setter leaves the field read-only from Lua.
		L.RegVar("Top", get_Top, null);
		L.RegVar("Side", get_Side, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_Top(IntPtr L)
	{
		ToLua.Push(L, ButtonSoundType.Top);
		// The return value tells Lua how many results were pushed.
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_Side(IntPtr L)
	{
		ToLua.Push(L, ButtonSoundType.Side);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int IntToEnum(IntPtr L)
	{
		// The Lua number is truncated to int, and the cast below accepts values that match no
		// named member.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		ButtonSoundType o = (ButtonSoundType)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}
