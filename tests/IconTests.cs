/*
 * Checks which icon LoadIcon finally shows and when it calls back, and how device memory decides
 * which detail children survive and what mipmap bias a texture gets.
 */
using UnityEngine;
using Xunit;

public class IconTests
{
    [Theory]
    [InlineData("1001-5", "1001-5")]
    [InlineData("gold", "1000-2")]
    [InlineData("hero_101", "hero_101_default")]
    [InlineData("1001-9", "1001-0")]
    [InlineData("2002-1", "1000-1")]
    [InlineData(null, "1000-1")]
    public void LoadIconFallsBackByTheDefaultConfig(string icon_name, string shown)
    {
        Engine.Reset();
        UITexture ui = new GameObject("icon").AddComponent<UITexture>();
        Texture called_back = null;
        IconUtil.LoadIcon(ui.transform, icon_name, texture => called_back = texture);
        Assert.Equal(shown, ui.mainTexture.name);
        // Only the requested icon itself calls back.
        Assert.Equal(icon_name == shown ? ui.mainTexture : null, called_back);
    }

    [Theory]
    [InlineData(8192, true, true, 0)]
    [InlineData(3072, false, true, 1)]
    [InlineData(1024, false, false, 2)]
    public void DeviceTierStripsDetailAndSetsMipmapBias(int memory_mb, bool keeps_h, bool keeps_m, int bias)
    {
        Engine.Reset();
        SystemInfo.systemMemorySize = memory_mb;
        GameObject asset = new GameObject("asset");
        // The asset stays inactive until its children, renderer and memory size are set, so both
        // components act only once everything is in place.
        asset.SetActive(false);
        new GameObject("h").transform.parent = asset.transform;
        new GameObject("m").transform.parent = asset.transform;
        asset.AddComponent<LeveledAsset>();
        Texture texture = new Texture2D();
        asset.AddComponent<SpriteRenderer>().sharedMaterial = new Material { mainTexture = texture };
        asset.AddComponent<MipmapBiasByDeviceLevel>();
        asset.SetActive(true);

        // Worked: 8192 MB keeps h and m with bias 0, 3072 drops h with bias 1, and 1024 drops both
        // with bias 2.
        Assert.Equal(keeps_h, asset.transform.Find("h") != null);
        Assert.Equal(keeps_m, asset.transform.Find("m") != null);
        Assert.Equal(bias, texture.mipMapBias);
        // Both components remove themselves once they have acted.
        Assert.Null(asset.GetComponent<LeveledAsset>());
        Assert.Null(asset.GetComponent<MipmapBiasByDeviceLevel>());
    }
}
