// Stand-in for ToLua's LuaDLL (the Lua C API as the *Wrap classes call it) and LuaTypes, over
// KeraLua. luaL_throw and toluaL_exception do not raise: they push the error marker and the
// message, and the wrap returns their count, so the Lua wrapper raises error(msg).
using System;
using KeraLua;

namespace LuaInterface
{
    public enum LuaTypes
    {
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8,
    }

    public static class LuaDLL
    {
        public static double lua_tonumber(IntPtr L, int idx)
        {
            return Lua.FromIntPtr(L).ToNumber(idx);
        }

        public static void lua_pushboolean(IntPtr L, bool value)
        {
            Lua.FromIntPtr(L).PushBoolean(value);
        }

        public static void lua_pushinteger(IntPtr L, long value)
        {
            Lua.FromIntPtr(L).PushInteger(value);
        }

        public static void lua_pushnumber(IntPtr L, double value)
        {
            Lua.FromIntPtr(L).PushNumber(value);
        }

        public static int lua_gettop(IntPtr L)
        {
            return Lua.FromIntPtr(L).GetTop();
        }

        public static LuaTypes lua_type(IntPtr L, int idx)
        {
            return (LuaTypes)(int)Lua.FromIntPtr(L).Type(idx);
        }

        public static double luaL_checknumber(IntPtr L, int idx)
        {
            if (!Lua.FromIntPtr(L).IsNumber(idx))
                throw ToLua.ArgError(L, idx, "number");
            return Lua.FromIntPtr(L).ToNumber(idx);
        }

        public static int luaL_throw(IntPtr L, string msg)
        {
            Lua lua = Lua.FromIntPtr(L);
            lua.GetField((int)LuaRegistry.Index, "tolua");
            lua.GetField(-1, "mark");
            lua.Remove(-2);
            lua.PushString(msg);
            return 2;
        }

        public static int toluaL_exception(IntPtr L, Exception e, string msg = null)
        {
            return luaL_throw(L, msg ?? e.Message);
        }
    }
}
