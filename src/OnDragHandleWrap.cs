/*
 * Exposes OnDragHandle to Lua: Register binds a static setter for the drag callback plus equality
 * and tostring metamethods. Because the callback field is static, each SetDragCallback call
 * replaces the one delegate every OnDragHandle invokes. Failures in either binding are turned into
 * Lua errors.
 */
using System;
using LuaInterface;
using UnityEngine;

public class OnDragHandleWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(OnDragHandle), typeof(MonoBehaviour));
		L.RegFunction("SetDragCallback", SetDragCallback);
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.EndClass();
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int SetDragCallback(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Action<string, Transform, Vector2> callback = null;
			LuaTypes funcType = LuaDLL.lua_type(L, 1);

			// A Lua function is wrapped as a delegate; any other value is checked as an existing
			// delegate of this type.
			if (funcType != LuaTypes.LUA_TFUNCTION)
			{
				callback = (Action<string, Transform, Vector2>)ToLua.CheckObject(L, 1, typeof(Action<string, Transform, Vector2>));
			}
			else
			{
				LuaFunction func = ToLua.ToLuaFunction(L, 1);
				callback = DelegateFactory.CreateDelegate(typeof(Action<string, Transform, Vector2>), func) as Action<string, Transform, Vector2>;
			}

			OnDragHandle.SetDragCallback(callback);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int op_Equality(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object lhs = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object rhs = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// Uses Unity's overloaded equality, so a destroyed object compares equal to nil.
			bool result = lhs == rhs;
			LuaDLL.lua_pushboolean(L, result);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
