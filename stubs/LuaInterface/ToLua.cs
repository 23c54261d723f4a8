// Stand-in for ToLua's ToLua and TypeChecker (moving values between C# and the Lua stack), written
// from the *Wrap callers over KeraLua. A C# object reaches Lua as a userdata holding a handle; its
// metatable is the class table of its type or nearest registered base. Check* throw an Exception
// that the wrap's catch hands back to Lua as an error.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public static class ToLua
    {
        // Handles of the objects given to Lua: value types by value (one userdata per enum value),
        // others by reference.
        private static readonly List<object> s_objects = new List<object>();
        private static readonly Dictionary<object, int> s_handles = new Dictionary<object, int>(new SameObject());

        private class SameObject : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b)
            {
                return a.GetType().IsValueType ? a.Equals(b) : ReferenceEquals(a, b);
            }

            public int GetHashCode(object o)
            {
                return o.GetType().IsValueType ? o.GetHashCode() : RuntimeHelpers.GetHashCode(o);
            }
        }

        public static void Push(IntPtr L, object o)
        {
            Lua lua = Lua.FromIntPtr(L);
            if (o == null || (o is UnityEngine.Object && (UnityEngine.Object)o == null))
                lua.PushNil();
            else if (o is string)
                lua.PushString((string)o);
            else if (o is LuaBaseRef)
                lua.RawGetInteger(LuaRegistry.Index, ((LuaBaseRef)o).reference);
            else if (o is Vector2)
            {
                // A Vector2 reaches Lua here as a plain table with x and y and no metatable,
                // whereas ToLua pushes it as a table carrying its Lua Vector2 class, so its
                // methods and operators are missing here.
                lua.NewTable();
                lua.PushNumber(((Vector2)o).x);
                lua.SetField(-2, "x");
                lua.PushNumber(((Vector2)o).y);
                lua.SetField(-2, "y");
            }
            else
                PushUserData(lua, o);
        }

        public static void PushObject(IntPtr L, object o)
        {
            Push(L, o);
        }

        private static void PushUserData(Lua lua, object o)
        {
            int handle;
            if (!s_handles.TryGetValue(o, out handle))
            {
                // A handle is never released, so the object stays in s_objects for the life of the
                // process, whereas ToLua frees it when Lua collects the userdata.
                handle = s_objects.Count;
                s_objects.Add(o);
                s_handles[o] = handle;
            }
            lua.GetField((int)LuaRegistry.Index, "tolua");
            lua.GetField(-1, "ubox");
            if (lua.RawGetInteger(-1, handle) == LuaType.Nil)
            {
                lua.Pop(1);
                Marshal.WriteInt32(lua.NewUserData(4), handle);
                lua.GetField(-3, "classes");
                for (Type t = o.GetType(); lua.GetField(-1, t.FullName) != LuaType.Table; t = t.BaseType)
                    lua.Pop(1);
                lua.SetMetaTable(-3);
                lua.Pop(1);
                lua.PushCopy(-1);
                lua.RawSetInteger(-3, handle);
            }
            lua.Insert(-3);
            lua.Pop(2);
        }

        // The C# value at idx: an object given to Lua, a string, a number (double), a bool; else null.
        public static object ToObject(IntPtr L, int idx)
        {
            Lua lua = Lua.FromIntPtr(L);
            switch (lua.Type(idx))
            {
                case LuaType.String: return lua.ToString(idx, false);
                case LuaType.Number: return lua.ToNumber(idx);
                case LuaType.Boolean: return lua.ToBoolean(idx);
                case LuaType.UserData:
                    if (!lua.GetMetaTable(idx))
                        return null;
                    bool ours = lua.GetField(-1, ".tolua") == LuaType.Boolean;
                    lua.Pop(2);
                    return ours ? s_objects[Marshal.ReadInt32(lua.ToUserData(idx))] : null;
                default: return null;
            }
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int top = Lua.FromIntPtr(L).GetTop();
            if (top != count)
                throw new Exception("no overload for method takes " + top + " arguments");
        }

        // The object at idx when it is a t (nil gives null).
        public static object CheckObject(IntPtr L, int idx, Type t)
        {
            object o = ToObject(L, idx);
            if (o != null ? t.IsInstanceOfType(o) : Lua.FromIntPtr(L).IsNil(idx))
                return o;
            throw ArgError(L, idx, t.Name);
        }

        public static object CheckUnityObject(IntPtr L, int idx, Type t)
        {
            return CheckObject(L, idx, t);
        }

        public static string CheckString(IntPtr L, int idx)
        {
            Lua lua = Lua.FromIntPtr(L);
            if (lua.IsNil(idx))
                return null;
            if (!lua.IsStringOrNumber(idx))
                throw ArgError(L, idx, "string");
            return lua.ToString(idx, false);
        }

        // A Lua table of strings, or a string[] given to Lua.
        public static string[] CheckStringArray(IntPtr L, int idx)
        {
            Lua lua = Lua.FromIntPtr(L);
            if (lua.Type(idx) != LuaType.Table)
                return (string[])CheckObject(L, idx, typeof(string[]));
            idx = lua.AbsIndex(idx);
            string[] array = new string[lua.RawLen(idx)];
            for (int i = 0; i < array.Length; i++)
            {
                lua.RawGetInteger(idx, i + 1);
                array[i] = lua.ToString(-1, false);
                lua.Pop(1);
            }
            return array;
        }

        public static LuaFunction ToLuaFunction(IntPtr L, int idx)
        {
            Lua lua = Lua.FromIntPtr(L);
            lua.PushCopy(idx);
            return new LuaFunction(lua.MainThread, lua.Ref(LuaRegistry.Index));
        }

        public static LuaFunction CheckLuaFunction(IntPtr L, int idx)
        {
            // Nil is rejected here as a wrong type, whereas ToLua's CheckLuaFunction returns null
            // for nil.
            if (Lua.FromIntPtr(L).Type(idx) != LuaType.Function)
                throw ArgError(L, idx, "function");
            return ToLuaFunction(L, idx);
        }

        public static LuaTable CheckLuaTable(IntPtr L, int idx)
        {
            Lua lua = Lua.FromIntPtr(L);
            // Nil is rejected here as a wrong type, whereas ToLua's CheckLuaTable returns null for
            // nil.
            if (lua.Type(idx) != LuaType.Table)
                throw ArgError(L, idx, "table");
            lua.PushCopy(idx);
            return new LuaTable(lua.MainThread, lua.Ref(LuaRegistry.Index));
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int op_ToString(IntPtr L)
        {
            object o = ToObject(L, 1);
            Lua.FromIntPtr(L).PushString(o == null ? "nil" : o.ToString());
            return 1;
        }

        internal static Exception ArgError(IntPtr L, int idx, string expected)
        {
            Lua lua = Lua.FromIntPtr(L);
            return new Exception("bad argument #" + idx + " (" + expected + " expected, got " + lua.TypeName(lua.Type(idx)) + ")");
        }
    }

    public static class TypeChecker
    {
        // Whether the values from index begin on are of these types (nil passes for a reference type).
        public static bool CheckTypes(IntPtr L, int begin, params Type[] types)
        {
            Lua lua = Lua.FromIntPtr(L);
            for (int i = 0; i < types.Length; i++)
            {
                Type t = types[i];
                LuaType lt = lua.Type(begin + i);
                bool ok;
                if (lt == LuaType.Nil)
                    ok = !t.IsValueType;
                else if (t == typeof(int) || t == typeof(float))
                    ok = lt == LuaType.Number;
                else if (t == typeof(string[]) && lt == LuaType.Table)
                    ok = true;
                else
                    ok = t.IsInstanceOfType(ToLua.ToObject(L, begin + i));
                if (!ok)
                    return false;
            }
            return true;
        }
    }
}
