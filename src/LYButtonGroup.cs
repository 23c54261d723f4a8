using LuaFramework;
using UnityEngine;

/// <summary>
/// A group of buttons under one object that share a click sound.
/// </summary>
public class LYButtonGroup : MonoBehaviour
{
    public ButtonSoundType sound_type = ButtonSoundType.Top;

    /// <summary>
    /// Taps the child button of that name, as NGUI delivers a tap, and plays the group's click sound.
    /// </summary>
    public void Click(string name)
    {
        Transform button = transform.Find(name);
        if (button == null)
            return;
        button.gameObject.SendMessage("OnClick");
        SoundManager.Play(sound_type == ButtonSoundType.Side ? "click_side" : "click_top", false, false, 0);
    }
}
