/*
 * Exposes the MyFontAnimation component to Lua through ToLua. Register builds the class table, and
 * each private callback reads its arguments from the Lua stack at L, forwards them to the
 * component, pushes any result and returns how many values it pushed. Instance members expect the
 * component at stack index 1, so Lua calls them with a colon or with an explicit self. Exceptions
 * from C# are caught and turned into Lua errors by toluaL_exception, so none escapes into native
 * code.
 */
using System;
using System.Collections.Generic;
using LuaInterface;

public class MyFontAnimationWrap
{
	public static void Register(LuaState L)
	{
		// BeginClass opens the class table, and every RegFunction and RegVar after it attaches to
		// that table until EndClass closes it, so new registrations must stay between the two
		// calls. Naming MonoBehaviour as the base lets Lua reach inherited members.
		L.BeginClass(typeof(MyFontAnimation), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("Init", Init);
		L.RegFunction("Play", Play);
		// Lua == on two wrapped objects goes through op_Equality below.
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("m_label", get_m_label, set_m_label);
		L.RegVar("m_from_font", get_m_from_font, set_m_from_font);
		L.RegVar("m_to_font", get_m_to_font, set_m_to_font);
		L.RegVar("m_font_duration", get_m_font_duration, set_m_font_duration);
		L.RegVar("m_text_list", get_m_text_list, set_m_text_list);
		L.RegVar("m_text_duration", get_m_text_duration, set_m_text_duration);
		L.RegVar("animationOver", get_animationOver, set_animationOver);
		// Registers a constructor under the delegate's name, so Lua can build AnimationOver
		// delegates from its own functions.
		L.RegFunction("AnimationOver", MyFontAnimation_AnimationOver);
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks the method as a callback invoked from native Lua code; ahead-of-time
	/// compiled platforms need it to call back into C#.
	/// </summary>
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int Init(IntPtr L)
	{
		try
		{
			// The count includes the component itself, so 7 means the instance plus the six Init
			// arguments.
			int count = LuaDLL.lua_gettop(L);

			// The two overloads are tried in order: a List<string> at index 6 is checked first,
			// then a string array. The first pattern that matches decides which Init runs.
			if (count == 7 && TypeChecker.CheckTypes(L, 1, typeof(MyFontAnimation), typeof(UILabel), typeof(int), typeof(int), typeof(float), typeof(List<string>), typeof(float)))
			{
				MyFontAnimation obj = (MyFontAnimation)ToLua.ToObject(L, 1);
				UILabel arg0 = (UILabel)ToLua.ToObject(L, 2);
				// lua_tonumber returns a double, and the cast to int truncates toward zero, so
				// 12.9 arrives as 12.
				int arg1 = (int)LuaDLL.lua_tonumber(L, 3);
				int arg2 = (int)LuaDLL.lua_tonumber(L, 4);
				float arg3 = (float)LuaDLL.lua_tonumber(L, 5);
				List<string> arg4 = (List<string>)ToLua.ToObject(L, 6);
				float arg5 = (float)LuaDLL.lua_tonumber(L, 7);
				obj.Init(arg0, arg1, arg2, arg3, arg4, arg5);
				return 0;
			}
			else if (count == 7 && TypeChecker.CheckTypes(L, 1, typeof(MyFontAnimation), typeof(UILabel), typeof(int), typeof(int), typeof(float), typeof(string[]), typeof(float)))
			{
				MyFontAnimation obj = (MyFontAnimation)ToLua.ToObject(L, 1);
				UILabel arg0 = (UILabel)ToLua.ToObject(L, 2);
				int arg1 = (int)LuaDLL.lua_tonumber(L, 3);
				int arg2 = (int)LuaDLL.lua_tonumber(L, 4);
				float arg3 = (float)LuaDLL.lua_tonumber(L, 5);
				// This branch converts the value at index 6 into a string array instead of taking
				// an existing List object.
				string[] arg4 = ToLua.CheckStringArray(L, 6);
				float arg5 = (float)LuaDLL.lua_tonumber(L, 7);
				obj.Init(arg0, arg1, arg2, arg3, arg4, arg5);
				return 0;
			}
			else
			{
				// Reached when the count is not 7 or neither type pattern matches; the Lua caller
				// receives this message as an error.
				return LuaDLL.luaL_throw(L, "invalid arguments to method: MyFontAnimation.Init");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int Play(IntPtr L)
	{
		try
		{
			// Exactly one argument is allowed, the component; anything more or less raises a Lua
			// error.
			ToLua.CheckArgsCount(L, 1);
			MyFontAnimation obj = (MyFontAnimation)ToLua.CheckObject(L, 1, typeof(MyFontAnimation));
			obj.Play();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int op_Equality(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// This uses UnityEngine.Object's == operator, so a destroyed object compares equal to
			// null, not just a missing reference.
			bool o = arg0 == arg1;
			LuaDLL.lua_pushboolean(L, o);
			// Returns 1 because exactly one boolean was pushed.
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_m_label(IntPtr L)
	{
		// The variable is declared outside try so the catch block can tell a nil receiver apart
		// from other failures.
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			UILabel ret = obj.m_label;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			// A null receiver gets a "nil value" message naming the field; any other failure keeps
			// the exception's own message.
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_label on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_m_from_font(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			int ret = obj.m_from_font;
			// Integer fields are pushed with pushinteger, while float fields further down use
			// pushnumber.
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_from_font on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_m_to_font(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			int ret = obj.m_to_font;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_to_font on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_m_font_duration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			float ret = obj.m_font_duration;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_font_duration on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_m_text_list(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			List<string> ret = obj.m_text_list;
			// The list is pushed with PushObject rather than Push, the call the getters for the
			// label and the delegate use.
			ToLua.PushObject(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_text_list on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_m_text_duration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			float ret = obj.m_text_duration;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_text_duration on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_animationOver(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			MyFontAnimation.AnimationOver ret = obj.animationOver;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index animationOver on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int set_m_label(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			// CheckUnityObject raises a Lua error unless argument 2 is a UILabel.
			UILabel arg0 = (UILabel)ToLua.CheckUnityObject(L, 2, typeof(UILabel));
			obj.m_label = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_label on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int set_m_from_font(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			// luaL_checknumber raises a Lua error for a non-number, and the int cast truncates, so
			// 3.7 is stored as 3.
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.m_from_font = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_from_font on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int set_m_to_font(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.m_to_font = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_to_font on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int set_m_font_duration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			// Same check as the int setters, but the double is narrowed to float without
			// truncation.
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.m_font_duration = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_font_duration on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int set_m_text_list(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			// Argument 2 must already be a List<string> object; CheckObject rejects other values.
			List<string> arg0 = (List<string>)ToLua.CheckObject(L, 2, typeof(List<string>));
			obj.m_text_list = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_text_list on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int set_m_text_duration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.m_text_duration = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_text_duration on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int set_animationOver(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			MyFontAnimation obj = (MyFontAnimation)o;
			MyFontAnimation.AnimationOver arg0 = null;
			// The setter accepts two shapes: a plain Lua function, which is wrapped into a new
			// delegate, or an existing AnimationOver delegate object.
			LuaTypes funcType = LuaDLL.lua_type(L, 2);

			if (funcType != LuaTypes.LUA_TFUNCTION)
			{
				 // Any value that is not a function must already be an AnimationOver delegate, or
				 // CheckObject raises an error.
				 arg0 = (MyFontAnimation.AnimationOver)ToLua.CheckObject(L, 2, typeof(MyFontAnimation.AnimationOver));
			}
			else
			{
				LuaFunction func = ToLua.ToLuaFunction(L, 2);
				// DelegateFactory wraps the Lua function so C# code invoking animationOver calls
				// back into Lua.
				arg0 = DelegateFactory.CreateDelegate(typeof(MyFontAnimation.AnimationOver), func) as MyFontAnimation.AnimationOver;
			}

			// Assignment replaces whatever delegate was stored before, rather than adding to it.
			obj.animationOver = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index animationOver on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int MyFontAnimation_AnimationOver(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// Argument 1 must be a Lua function; CheckLuaFunction raises an error otherwise.
			LuaFunction arg0 = ToLua.CheckLuaFunction(L, 1);

			// With one argument the delegate calls the function alone. With two, the second must
			// be a table, which is bound as self so the function runs as a method on it.
			if (count == 1)
			{
				Delegate func = DelegateFactory.CreateDelegate(typeof(MyFontAnimation.AnimationOver), arg0);
				ToLua.Push(L, func);
			}
			else
			{
				LuaTable self = ToLua.CheckLuaTable(L, 2);
				Delegate func = DelegateFactory.CreateDelegate(typeof(MyFontAnimation.AnimationOver), arg0, self);
				ToLua.Push(L, func);
			}

			// Both branches push exactly one delegate, so the return count is always 1.
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
