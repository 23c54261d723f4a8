/// <summary>
/// Exposes LYButtonGroup to Lua through ToLua. Register builds a class table derived from
/// MonoBehaviour and binds Click, equality, tostring and the sound_type property to static
/// callbacks. Each callback reads its arguments from the Lua stack, calls the C# member, pushes any
/// result, and returns the count of pushed values. Exceptions are turned into Lua errors.
/// </summary>
public class LYButtonGroupWrap {

	/// <summary>
	/// public method define
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int Click(System.IntPtr L) {
		try {
			// Two arguments means the instance (from a colon call) plus the string.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			LYButtonGroup obj = (LYButtonGroup)LuaInterface.ToLua.CheckObject(L, 1, typeof(LYButtonGroup));
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.Click(arg0);
			return 0;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int op_Equality(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// ToObject lets either side be nil, so comparing with nil works; == uses
			// UnityEngine.Object's operator.
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			bool o = arg0 == arg1;
			LuaInterface.LuaDLL.lua_pushboolean(L, o);			
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int get_sound_type(System.IntPtr L) {
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			LYButtonGroup obj = (LYButtonGroup)o;
			ButtonSoundType ret = obj.sound_type;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch(System.Exception e) {
			// If argument 1 was nil, o stays null and obj.sound_type throws, so the message
			// reports indexing a nil value instead of the raw exception.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index sound_type on a nil value" : e.Message);
		}
	}

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int set_sound_type(System.IntPtr L) {
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			LYButtonGroup obj = (LYButtonGroup)o;
			// CheckObject raises a Lua error unless argument 2 is a ButtonSoundType.
			ButtonSoundType arg0 = (ButtonSoundType)LuaInterface.ToLua.CheckObject(L, 2, typeof(ButtonSoundType));
			obj.sound_type = arg0;
			return 0;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index sound_type on a nil value" : e.Message);
		}
	}

	/// <summary>
	/// Register type
	/// </summary>
	public static void Register(LuaInterface.LuaState L) {
		L.BeginClass(typeof(LYButtonGroup), typeof(UnityEngine.MonoBehaviour));
		L.RegFunction("Click", Click);
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.RegVar("sound_type", get_sound_type, set_sound_type);
		L.EndClass();
	}
}
