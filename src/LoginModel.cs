using UnityEngine;

public class LoginModel
{
    /// <summary>
    /// Language id of the device language: 1 English (and every language without its own id),
    /// 2 simplified Chinese, 3 traditional Chinese.
    /// </summary>
    public static int GetLangId(SystemLanguage language)
    {
        switch (language)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified: return 2;
            case SystemLanguage.ChineseTraditional: return 3;
            default: return 1;
        }
    }
}
