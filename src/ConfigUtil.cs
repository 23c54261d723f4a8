/*
 * Keeps the local settings file config.json, in the persistent data folder, as one JSON object
 * keyed by ConfigType member names. Init loads it into a static cache, dropping a file that does
 * not parse as an object, adds defaults for any missing key and writes it back. The typed getters
 * read only the cache, while ModifyField updates the cache and rewrites the whole file on every
 * call. Init must run before the getters, ModifyField or ResetUserConfig, because they index the
 * cache. HasField and HasConfigFile read the disk directly.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Member names become the stored keys through ToString. Renaming a member orphans its saved value,
/// and Init then writes the default under the new name.
/// </summary>
public enum ConfigType
{
    SoundOn,
    MusicOn,
    RemoteNotification,
    LanguageId,
    TranslateAutoOn,
    URL_TYPE,
    VERSION, //---C++的版本号，与配置文件无关
    Account,
    IsAccountReplaced,
    MainSceneBubbleOn, //气泡开关
    USE_QUICK_LOGIN,	//是否使用快速登录
    QUICK_LOGIN_KEY,	//用来快速登录的keyid
    MainSceneTaskOn, //主界面任务开关
    MainSceneRallyWarOn, //主界面集结战开关
    MainSceneAttackOn, //主界面攻击开关
    MainSceneBroadcastOn, //主界面广播开关
    AttackAnimationOn, //攻击战略开关
    MainSceneAttackAlertOn, //主界面攻击预警开关
    MAIN_SCENE_BROADCAST, //广播提示开关
    ForgeScrollNumOn, //锻造卷轴小红点开关
    RallyWarAnimationOn, //集结动画开关
    MaxMapOn, //超大地图开关
    IsDebugMode, //是否debug
    BIG_LUCKY_BAG, //大礼包高亮
    GLOBAL_CHAT_CONETNT, //世界好久用于存取命令
    UID_USERNAME, // 玩家名与uid的对应
    GM_CHAT_CONTENT,	// GM工具输入框内容
	RECEIPT_PATH_LIST, // 打包的dmp文件
	RECEIPT_SET, // 存储打包的dmp文件的receipt
    DRAGON_TRIAL_ATTACK, // 英雄试炼困难的难度
    DRAGON_VIOLENT_TRIAL_ATTACK, // 英雄试题极难的难度
    ChatWorldViewTime,//上一次聊天的打开的时间
    ChatAllianceViewTime,
    LastUid,//上一次登录的uid

    //=编辑器专用
    Server,//正是服，测试服
	//<编辑器专用
    BlogLastReadTimeDict,
    DragonDevelopCost,	// 巨龙外观余料设置
    MetaMD5,            //meta 文件的md5
    MetaVersion,        //meta 版本
}
public class ConfigUtil
{
    /// <summary>
    /// Cache of the whole file; it is null before Init and after DeleteFile.
    /// </summary>
    private static JSONObject s_config_json = null;

    #region 初始化
    public static void Init()
    {
        // Reset first, so a missing file leaves null and falls through to a fresh empty object.
        s_config_json = null;
        string path = GetConfigFullPath();
        if (File.Exists(path))
        {
            string content = CFileUtil.LoadFile(path);
            s_config_json = new JSONObject(content);
            //---加载文件出错了
            if (!JSONObject.IsObject(s_config_json))
            {
                // An unparsable file is deleted; the empty object below replaces it and is saved
                // at the end of Init.
                File.Delete(path);
            }
        }

        if (!JSONObject.IsObject(s_config_json))
        {
            s_config_json = new JSONObject(JSONObject.Type.OBJECT);
        }
        //---加入默认的Field
        ConfigType[] cfgs = (ConfigType[])Enum.GetValues(typeof(ConfigType));
        // Only keys absent from the file get a default. Existing values are kept, even when their
        // JSON type differs from the default.
        for (int i = 0; i < cfgs.Length; ++i)
        {
            string key = GetConfigKey(cfgs[i]);
            if (!s_config_json.HasField(key))
            {
                s_config_json.SetField(key, GetDefaultField(cfgs[i]));
            }
        }
        ///--保存
        CFileUtil.SaveFile(path, s_config_json.ToString());
    }

    /// <summary>
    /// 配置默认值
    /// </summary>
    private static JSONObject GetDefaultField(ConfigType type)
    {
        // Each default fixes the JSON type its getter expects. URL_TYPE and VERSION default to
        // strings, so GetIntField returns 0 for them. Types with no case here, such as Server or
        // IsDebugMode, reach the default branch, which logs an error and returns null.
        switch (type)
        {
            case ConfigType.SoundOn: return new JSONObject(true);
            case ConfigType.MusicOn: return new JSONObject(true);
            case ConfigType.RemoteNotification: return new JSONObject(true);
            case ConfigType.LanguageId: return new JSONObject(LoginModel.GetLangId(Application.systemLanguage));
            case ConfigType.TranslateAutoOn: return new JSONObject(true);
            case ConfigType.URL_TYPE: return new JSONObject("0");
            case ConfigType.VERSION: return new JSONObject("1.0");
            case ConfigType.Account:
                {
                    // The Account default holds empty strings for email, password and rid, and 0
                    // for register_time.
                    JSONObject account = new JSONObject(JSONObject.Type.OBJECT);
                    account.SetField("email", JSONObject.StringJson(string.Empty));
                    account.SetField("password", JSONObject.StringJson(string.Empty));
                    account.SetField("rid", JSONObject.StringJson(string.Empty));
                    account.AddField("register_time", 0);
                    return account;
                }
            case ConfigType.IsAccountReplaced: return new JSONObject(false);
            case ConfigType.MainSceneBubbleOn: return new JSONObject(true);
            case ConfigType.USE_QUICK_LOGIN: return new JSONObject(false);
            case ConfigType.QUICK_LOGIN_KEY: return new JSONObject(0);
            case ConfigType.MainSceneTaskOn: return new JSONObject(true);
            case ConfigType.MainSceneRallyWarOn: return new JSONObject(true);
            case ConfigType.MainSceneAttackOn: return new JSONObject(true);
            case ConfigType.MainSceneBroadcastOn: return new JSONObject(true);
            case ConfigType.MainSceneAttackAlertOn: return new JSONObject(true);
            case ConfigType.AttackAnimationOn: return new JSONObject(true);
            case ConfigType.MAIN_SCENE_BROADCAST: return new JSONObject(true);
            case ConfigType.ForgeScrollNumOn: return new JSONObject(true);
            case ConfigType.RallyWarAnimationOn: return new JSONObject(true);
            case ConfigType.MaxMapOn: return new JSONObject(false);
            case ConfigType.BIG_LUCKY_BAG: return new JSONObject(JSONObject.Type.ARRAY);
			case ConfigType.DRAGON_TRIAL_ATTACK: return new JSONObject(0);
			case ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK: return new JSONObject(0);
			case ConfigType.ChatWorldViewTime: return new JSONObject(0);
			case ConfigType.ChatAllianceViewTime:return new JSONObject(0);
			case ConfigType.LastUid:return new JSONObject(0);
            case ConfigType.BlogLastReadTimeDict:return new JSONObject(JSONObject.Type.OBJECT);
            case ConfigType.MetaMD5: return new JSONObject(string.Empty);
            case ConfigType.MetaVersion: return JSONObject.StringJson(Const.META_VERSION);
            default:
                {
                    Debug.LogError("Your param type no default!!!" + type);
                    return null;
                }
        }
    }

    public static void ResetUserConfig()
    {
        var last_uid = ConfigUtil.GetIntField(ConfigType.LastUid);
        var cur_uid = UtilUserData.GetUserId();
        // Per-user fields are reset only when the current user id differs from LastUid. LastUid is
        // written last, so a later call for the same user changes nothing. Each ModifyField
        // rewrites the file, so a user switch writes it six times.
        if(last_uid != cur_uid)
        {
            ConfigUtil.ModifyField(ConfigType.BIG_LUCKY_BAG, new JSONObject(JSONObject.Type.ARRAY));
            ConfigUtil.ModifyField(ConfigType.DRAGON_TRIAL_ATTACK, new JSONObject(0));
            ConfigUtil.ModifyField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK, new JSONObject(0));
            // The chat view times are reset as long zeros, matching GetLongField.
            ConfigUtil.ModifyField(ConfigType.ChatWorldViewTime, new JSONObject(0L));
            ConfigUtil.ModifyField(ConfigType.ChatAllianceViewTime, new JSONObject(0L));
            ConfigUtil.ModifyField(ConfigType.LastUid, new JSONObject(cur_uid));
        }
    }
    #endregion

    #region  数据存取
    public static bool HasConfigFile()
    {
        return File.Exists(GetConfigFullPath());
    }

    public static int GetIntField(ConfigType type)
    {
        JSONObject obj = GetField(type);
        int result = 0;
        // Returns 0 when the key is missing or its value is not a JSON number; otherwise the
        // stored long is cast to int.
        if (obj != null && obj.type == JSONObject.Type.NUMBER)
        {
            result = (int)obj.l;
        }
        return result;
    }

    public static long GetLongField(ConfigType type)
    {
        JSONObject obj = GetField(type);
        long result = 0;
        if (obj != null && obj.type == JSONObject.Type.NUMBER)
        {
            // Reads the long value of a JSON number, or 0 for a missing or non-number value.
            result = obj.l;
        }
        return result;
    }

    public static float GetFloatField(ConfigType type)
    {
        JSONObject obj = GetField(type);
        float result = 0f;
        if (obj != null && obj.type == JSONObject.Type.NUMBER)
        {
            // Takes the double value of a JSON number and narrows it to float; anything else gives
            // 0.
            result = (float)obj.n;
        }
        return result;
    }

    public static string GetStringField(ConfigType type)
    {
        JSONObject obj = GetField(type);
        string str = string.Empty;
        // Only JSON strings count; a number under the key yields an empty string.
        if (obj != null && obj.type == JSONObject.Type.STRING)
        {
            str = obj.str;
        }
        return str;
    }

    public static bool GetBoolField(ConfigType type)
    {
        JSONObject obj = GetField(type);
        bool result = false;
        // Only JSON booleans count; any other value, or a missing key, gives false.
        if (obj != null && obj.type == JSONObject.Type.BOOL)
        {
            result = obj.b;
        }
        return result;
    }
    
    public static bool HasField(ConfigType type)
    {
        string key = GetConfigKey(type);
        string path = GetConfigFullPath();
        JSONObject obj = null;
        // Reads from disk rather than the cache and, like Init, deletes a file that does not parse
        // as an object. The result is JSONObject.IsValid applied to the key's value.
        if (File.Exists(path))
        {
            string content = CFileUtil.LoadFile(path);
            obj = new JSONObject(content);
            //---加载文件出错了
            if (JSONObject.IsObject(obj))
            {
                obj = obj[key];
            }
            else
            {
                File.Delete(path);
            }
        }
        if (JSONObject.IsValid(obj))
        {
            return true;
        }

        return false;
    }

    public static JSONObject GetField(ConfigType type)
    {
        string key = GetConfigKey(type);
        // Indexes the cache directly, so it throws a NullReferenceException before Init or after
        // DeleteFile.
        JSONObject obj = s_config_json[key];
        return obj;
    }

    public static void ModifyField(ConfigType type, JSONObject val)
    {
        // Uses the enum member name as the key, the same one Init and the getters use.
        ModifyField(GetConfigKey(type), val);
    }

    public static void ModifyField(string type, JSONObject val)
    {
        string path = GetConfigFullPath();
        // Any string key can be written, including keys outside ConfigType; Init keeps them
        // because it only adds missing keys.
        s_config_json.SetField(type, val);
        // The whole file is rewritten on every change.
        CFileUtil.SaveFile(path, s_config_json.ToString());
    }
    #endregion

    #region 工具
    public static void DeleteFile()
    {
        string path = GetConfigFullPath();
        CFileUtil.DeleteFile(path);
        // Clearing the cache means Init must run again before any getter or ModifyField.
        s_config_json = null;
    }

    private static string GetConfigKey(ConfigType type)
    {
        return type.ToString();
    }

    private static string GetConfigFullPath()
    {
        string datapath = LYUtil.GetPersistentDataPath();
        // Settings live in one file, config.json, under the persistent data path.
        return datapath + "/config.json";
    }
    #endregion
}
