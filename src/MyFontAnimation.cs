/*
 * Runs a per-frame coroutine that picks the current text by elapsed time and moves the font size
 * toward the target, then fires animationOver once both have run their course. Init has to be
 * called before Play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a list of texts on a label in turn while its font size moves from one size to another.
/// </summary>
public class MyFontAnimation : MonoBehaviour
{
    public delegate void AnimationOver();

    public UILabel m_label;
    public int m_from_font;
    public int m_to_font;
    public float m_font_duration;
    public List<string> m_text_list;
    public float m_text_duration;
    public AnimationOver animationOver;

    public void Init(UILabel label, int from_font, int to_font, float font_duration, List<string> text_list, float text_duration)
    {
        m_label = label;
        m_from_font = from_font;
        m_to_font = to_font;
        m_font_duration = font_duration;
        m_text_list = text_list;
        m_text_duration = text_duration;
    }

    public void Init(UILabel label, int from_font, int to_font, float font_duration, string[] text_list, float text_duration)
    {
        Init(label, from_font, to_font, font_duration, new List<string>(text_list), text_duration);
    }

    public void Play()
    {
        StartCoroutine(Animate());
    }

    // Each text for m_text_duration, the font size over m_font_duration; then animationOver.
    private IEnumerator Animate()
    {
        float start = Time.time;
        // The animation runs until the longer of the two finishes; for example, three texts at 0.5
        // s each and a 1 s font change end at 1.5 s.
        float end = Mathf.Max(m_font_duration, m_text_list.Count * m_text_duration);
        while (true)
        {
            float elapsed = Time.time - start;
            // The index is clamped to the last text, so once the list runs out the last text stays
            // shown; at 1.2 s with 0.5 s texts the index is 2.
            m_label.text = m_text_list[System.Math.Min((int)(elapsed / m_text_duration), m_text_list.Count - 1)];
            // Mathf.Lerp clamps its fraction, so the size holds at m_to_font once elapsed passes
            // m_font_duration.
            m_label.fontSize = (int)Mathf.Lerp(m_from_font, m_to_font, elapsed / m_font_duration);
            if (elapsed >= end)
                break;
            yield return null;
        }
        if (animationOver != null)
            animationOver();
    }
}
