// Stand-in for ToLua's LuaFunction and LuaTable (references to Lua values held by C#), over KeraLua.
using System;
using KeraLua;

namespace LuaInterface
{
    public class LuaBaseRef
    {
        internal readonly Lua lua;
        internal readonly int reference;

        internal LuaBaseRef(Lua lua, int reference)
        {
            this.lua = lua;
            this.reference = reference;
        }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(Lua lua, int reference) : base(lua, reference) { }

        // The function at that key, or null.
        public LuaFunction GetLuaFunction(string name)
        {
            int func = LuaState.RefField(lua, this, name, LuaType.Function);
            return func < 0 ? null : new LuaFunction(lua, func);
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        internal LuaFunction(Lua lua, int reference) : base(lua, reference) { }

        // Calls the function through pcall; a Lua error is thrown as an Exception.
        public void Call(params object[] args)
        {
            int top = lua.GetTop();
            lua.RawGetInteger(LuaRegistry.Index, reference);
            foreach (object arg in args)
                ToLua.Push(lua.Handle, arg);
            if (lua.PCall(args.Length, 0, 0) != LuaStatus.OK)
                throw LuaState.Error(lua, top);
            lua.SetTop(top);
        }
    }
}
