/*
 * Checks the JSON config store kept as config.json under Application.persistentDataPath. The tests
 * cover defaults, writing changes back, recovering from a bad file, reading fields of the wrong
 * type, and clearing account fields when the user id changes. xUnit builds a new instance per
 * test, so each test gets its own temporary directory, which Dispose deletes.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ConfigTests : IDisposable
{
    readonly string m_dir;

    public ConfigTests()
    {
        m_dir = Directory.CreateTempSubdirectory("config_test").FullName;
        Application.persistentDataPath = m_dir;
    }

    public void Dispose()
    {
        Directory.Delete(m_dir, true);
    }

    string ConfigPath { get { return Path.Combine(m_dir, "config.json"); } }

    [Fact]
    public void Init_KeepsModifiedValue_AcrossInit()
    {
        ConfigUtil.Init();
        Assert.True(ConfigUtil.GetBoolField(ConfigType.SoundOn));

        ConfigUtil.ModifyField(ConfigType.SoundOn, new JSONObject(false));
        // Init re-reads from disk, so reading false afterwards proves ModifyField wrote the file.
        ConfigUtil.Init();

        Assert.False(ConfigUtil.GetBoolField(ConfigType.SoundOn));
        Assert.Contains("\"SoundOn\":false", File.ReadAllText(ConfigPath));
    }

    [Fact]
    public void Init_ReplacesFileThatDoesNotParse()
    {
        // The file is written before Init so that Init meets a file that does not parse.
        File.WriteAllText(ConfigPath, "{not json");

        ConfigUtil.Init();

        Assert.True(JSONObject.IsObject(new JSONObject(File.ReadAllText(ConfigPath))));
        Assert.True(ConfigUtil.GetBoolField(ConfigType.MusicOn));
        Assert.True(ConfigUtil.HasField(ConfigType.MusicOn));
    }

    [Fact]
    public void Fields_OfWrongType_ReadAsZeroFalseOrEmpty()
    {
        File.WriteAllText(ConfigPath, "{\"SoundOn\":5,\"LastUid\":\"12\",\"MetaMD5\":true,\"ChatWorldViewTime\":false}");

        ConfigUtil.Init();

        // Worked: a number where a bool is expected reads false, a string where an int is expected
        // reads 0, and a bool or false stands in for the string and the long.
        Assert.False(ConfigUtil.GetBoolField(ConfigType.SoundOn));
        Assert.Equal(0, ConfigUtil.GetIntField(ConfigType.LastUid));
        Assert.Equal(string.Empty, ConfigUtil.GetStringField(ConfigType.MetaMD5));
        Assert.Equal(0L, ConfigUtil.GetLongField(ConfigType.ChatWorldViewTime));
    }

    [Fact]
    public void ResetUserConfig_ClearsAccountFields_OnlyWhenUidChanges()
    {
        ConfigUtil.Init();
        ConfigUtil.ModifyField(ConfigType.LastUid, new JSONObject(5));
        ConfigUtil.ModifyField(ConfigType.DRAGON_TRIAL_ATTACK, new JSONObject(3));

        UtilUserData.s_user_id = 5;
        ConfigUtil.ResetUserConfig();
        Assert.Equal(3, ConfigUtil.GetIntField(ConfigType.DRAGON_TRIAL_ATTACK));

        UtilUserData.s_user_id = 6;
        ConfigUtil.ResetUserConfig();
        // Init reloads the file after the reset, showing that the cleared field and the new
        // LastUid of 6 were saved.
        ConfigUtil.Init();
        Assert.Equal(0, ConfigUtil.GetIntField(ConfigType.DRAGON_TRIAL_ATTACK));
        Assert.Equal(6, ConfigUtil.GetIntField(ConfigType.LastUid));
    }
}
