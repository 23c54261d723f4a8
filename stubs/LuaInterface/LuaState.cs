// Stand-in for ToLua's LuaInterface.LuaState (the Lua VM that the *Wrap classes register into),
// written from its callers over KeraLua (Lua 5.4). A C# function registered here never raises a
// Lua error itself (lua_error from a callback hangs the process): it returns an error marker, and
// the small Lua function wrapped around every registered C# function turns it into error(msg).
// C# calls into Lua always through pcall.
using System;
using System.Collections.Generic;
using KeraLua;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }

    public class LuaState
    {
        // The game's Lua state: the one created last.
        public static LuaState main;

        // Every delegate handed to Lua, kept from the GC.
        private static readonly List<KeraLua.LuaFunction> s_functions = new List<KeraLua.LuaFunction>();

        // Class tables: a userdata's metatable is its class table; fields and methods are looked up
        // through the registered base classes; a class table itself serves the static members.
        private const string BOOT = @"
local reg, info = { mark = {}, ubox = {}, classes = {} }, {}
local classes, cur = reg.classes, nil
local function check(a, ...)
    if rawequal(a, reg.mark) then error((...), 2) end
    return a, ...
end
local function wrap(f)
    return f and function(...) return check(f(...)) end
end
local function find(c, part, k)
    while c do
        local v = info[c][part][k]
        if v ~= nil then return v end
        c = classes[info[c].base]
    end
end
function reg.class(name, base, global)
    local c, o = { ['.tolua'] = true }, classes['System.Object']
    c.__tostring = o and rawget(o, '__tostring')
    info[c] = { fn = {}, get = {}, set = {}, base = base }
    c.__index = function(self, k)
        local f = find(c, 'fn', k)
        if f ~= nil then return f end
        local g = find(c, 'get', k)
        if g then return g(self) end
    end
    c.__newindex = function(self, k, v)
        local s = find(c, 'set', k)
        if not s then error('field or property ' .. tostring(k) .. ' does not exist', 2) end
        s(self, v)
    end
    setmetatable(c, { __index = function(_, k) return c.__index(nil, k) end })
    classes[name], cur = c, c
    if global then _G[global] = c end
end
function reg.fn(name, f)
    if name:sub(1, 2) == '__' then rawset(cur, name, wrap(f)) else info[cur].fn[name] = wrap(f) end
end
function reg.var(name, get, set)
    info[cur].get[name], info[cur].set[name] = wrap(get), wrap(set)
end
function reg.get(t, k)
    return (t or _G)[k]
end
return reg";

        internal readonly Lua lua;

        public LuaState()
        {
            lua = new Lua();
            if (lua.DoString(BOOT))
                throw new Exception(lua.ToString(-1, false));
            lua.SetField((int)LuaRegistry.Index, "tolua");
            Reg("class", "System.Object", null, null);
            RegFunction("__tostring", ToLua.op_ToString);
            main = this;
        }

        // Runs a chunk; returns its first result; a Lua error is thrown as an Exception.
        public object DoString(string chunk)
        {
            int top = lua.GetTop();
            if (lua.LoadString(chunk, "chunk") != LuaStatus.OK || lua.PCall(0, 1, 0) != LuaStatus.OK)
                throw Error(lua, top);
            object ret = ToLua.ToObject(lua.Handle, -1);
            lua.SetTop(top);
            return ret;
        }

        // Sets a global.
        public object this[string name]
        {
            set
            {
                ToLua.Push(lua.Handle, value);
                lua.SetGlobal(name);
            }
        }

        // The global table of that name, or null.
        public LuaTable GetTable(string name)
        {
            int reference = RefField(lua, null, name, LuaType.Table);
            return reference < 0 ? null : new LuaTable(lua, reference);
        }

        public void BeginClass(Type t, Type baseType, string name = null)
        {
            Reg("class", t.FullName, baseType == null ? null : baseType.FullName, t.Name);
        }

        public void EndClass() { }

        public void BeginEnum(Type t)
        {
            Reg("class", t.FullName, null, t.Name);
        }

        public void EndEnum() { }

        public void RegFunction(string name, LuaCSFunction func)
        {
            Reg("fn", name, func);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            Reg("var", name, get, set);
        }

        // Calls reg[func](args) of the boot chunk; args are strings, C# functions or null.
        private void Reg(string func, params object[] args)
        {
            int top = lua.GetTop();
            lua.GetField((int)LuaRegistry.Index, "tolua");
            lua.GetField(-1, func);
            foreach (object arg in args)
            {
                if (arg is LuaCSFunction)
                    PushFunction(lua, (LuaCSFunction)arg);
                else
                    ToLua.Push(lua.Handle, arg);
            }
            if (lua.PCall(args.Length, 0, 0) != LuaStatus.OK)
                throw Error(lua, top);
            lua.SetTop(top);
        }

        private static void PushFunction(Lua lua, LuaCSFunction func)
        {
            KeraLua.LuaFunction f = L =>
            {
                try { return func(L); }
                catch (Exception e) { return LuaDLL.toluaL_exception(L, e); }
            };
            s_functions.Add(f);
            lua.PushCFunction(f);
        }

        // A registry reference to t[key] (t null: the globals) when it is of that type, else -1.
        internal static int RefField(Lua lua, LuaTable t, string key, LuaType type)
        {
            lua.GetField((int)LuaRegistry.Index, "tolua");
            lua.GetField(-1, "get");
            lua.Remove(-2);
            ToLua.Push(lua.Handle, t);
            lua.PushString(key);
            if (lua.PCall(2, 1, 0) != LuaStatus.OK || lua.Type(-1) != type)
            {
                lua.Pop(1);
                return -1;
            }
            return lua.Ref(LuaRegistry.Index);
        }

        internal static Exception Error(Lua lua, int top)
        {
            string msg = lua.ToString(-1, false);
            lua.SetTop(top);
            return new Exception(msg);
        }
    }
}
