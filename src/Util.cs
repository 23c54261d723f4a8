/*
 * Holds small Unity helpers: IconUtil loads icons with a configured fallback, LeveledAsset drops
 * detail nodes on weaker devices, and Util offers component lookup and string and path helpers. On
 * first use IconUtil reads a JSON config from Resources into two static dictionaries; LoadIcon
 * then tries the requested icon and, if ResMgr reports failure, loads a substitute name
 * synchronously.
 */
using LuaInterface;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IconUtil
{
    /// <summary>
    /// The callback is passed only to the first attempt; the fallback load gets no callback and is
    /// always synchronous.
    /// </summary>
    public  static void LoadIcon(Transform obj, string icon_name, Callback<Texture> call_back = null ,bool is_syn = false)
    {
        InitDefaultConfig();

        // A null name becomes empty, so the fallback lookup below can still split it.
        if (icon_name == null) { icon_name = string.Empty; }

        //先加载目标是否存在
        if (ResMgr.LoadIcon(obj, icon_name, string.Empty, false, call_back, is_syn)) { return; }

        //找不到icon 加载默认资源
        string default_name =  GetDefaultName(icon_name);
        // The substitute name is passed both as the icon and as the second name argument, with the
        // flag set to true.
        ResMgr.LoadIcon(obj, default_name, default_name, true, null, true);
    }

    static private void InitDefaultConfig()
    {
        // The flag is set only after both dictionaries are filled, so the config is read once per
        // process.
        if (m_has_icon_deault_init) {return;}

        TextAsset default_asset = (TextAsset)Resources.Load("Config/icon_default_config");

        // "start_with" maps name prefixes to substitutes and "match_with" maps full names;
        // Dictionary.Add throws on a repeated key.
        var config_json_object = new JSONObject(default_asset.bytes, false);
        JSONObject start_with_object = config_json_object["start_with"];
        for (int i = 0; i < start_with_object.keys_count; ++i){
            string key = start_with_object.keys[i];
            m_start_with_dict.Add(key, start_with_object[key].str);
        }

        JSONObject match_with_object = config_json_object["match_with"];
        for (int i = 0; i < match_with_object.keys_count; ++i) {
            string key = match_with_object.keys[i];
            m_match_with_dict.Add(key, match_with_object[key].str);
        }

        m_has_icon_deault_init = true;
    }

    /// <summary>
    /// 获取同类替代品名称
    /// </summary>
    /// <param name="icon_name"></param>
    /// <returns></returns>
    static string GetDefaultName(string icon_name)
    {
        //完全匹配
        if (m_match_with_dict.ContainsKey(icon_name))
        {
            string default_name = m_match_with_dict[icon_name];
            //特殊情况, 替换资源为空,表示用icon_name 同名的资源
            if (default_name == string.Empty)
            {
                // Example: "bag" mapped to an empty value gives "bag_default".
                return icon_name + "_default";
            }

            return default_name;
        }

        //取文件的开头来匹配
        var array = icon_name.Split('-');
        if (array.Length > 0 && m_start_with_dict.ContainsKey(array[0]))
        {
            return m_start_with_dict[array[0]];
        }

        // Names with neither an exact nor a prefix match get the fixed default "1000-1".
        return m_default_icon;
    }

    static string m_pkg_name = "dyn_resource_icon";
    static string m_default_icon = 1000 + "-1";
    static string m_bg_default = 1000 + "-" + 1000;
    static bool m_has_icon_deault_init = false;
    static Dictionary<string, string> m_start_with_dict = new Dictionary<string, string>();
    static Dictionary<string, string> m_match_with_dict = new Dictionary<string, string>();
}
//使用说明:挂载在LeveledAsset节点下
[DisallowMultipleComponent]
public class LeveledAsset : MonoBehaviour
{
    /// <summary>
    /// On low-profile devices the nodes named h and m are removed, on medium ones only h, otherwise
    /// none; a missing node is logged.
    /// </summary>
    void Awake() 
    {
        var h_node = LYUI.GetTrans(transform, "h");

        var m_node = LYUI.GetTrans(transform, "m");

        if (ResMgr.IsLowProfileDevice())
        {
            if (h_node != null)
            {
                Destroy(h_node.gameObject);
            }
            else
            {
                Debuger.LogError("LeveledAsset: " + gameObject.name + " no h node");
            }

            if (m_node != null)
            {
                Destroy(m_node.gameObject);
            }
            else
            {
                Debuger.LogError("LeveledAsset: " + gameObject.name + " no m node");
            }

        }
        else if (ResMgr.IsMediumProfileDevice())
        {
            if (h_node != null)
            {
                Destroy(h_node.gameObject);
            }
            else
            {
                Debuger.LogError("LeveledAsset: " + gameObject.name + " no h node");
            }
        }
        else
        {
            //暂时故意放空,什么也不干
        }
        
        //让脚本自杀
        Destroy(this);
    }

}

public class Util
{
    public static void SetActive(Transform trans, bool active)
    {
        trans.gameObject.SetActive(active);
    }

    /// <summary>
    /// The first T on the transform or below it, inactive objects included.
    /// </summary>
    public static T GetOneWidget<T>(Transform trans) where T : Component
    {
        // Passing true includes inactive objects, and the search starts with the transform itself.
        T[] widgets = trans.GetComponentsInChildren<T>(true);
        return widgets.Length > 0 ? widgets[0] : null;
    }

    /// <summary>
    /// A name suffix from the params, e.g. (1, 0) gives "_1_0".
    /// </summary>
    public static string AddParamList(List<object> param_list)
    {
        string suffix = string.Empty;
        for (int i = 0; i < param_list.Count; i++)
        {
            // Each element is concatenated with "_"; a null element adds just "_", and an empty
            // list gives an empty string.
            suffix += "_" + param_list[i];
        }
        return suffix;
    }

    public static string GetPersistentDataPath()
    {
        // The trailing slash lets callers append a file name directly.
        return Application.persistentDataPath + "/";
    }
}
