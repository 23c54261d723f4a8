// Stand-in for NGUI (third-party UI plug-in): the widgets and the alpha tween the scripts use.
using UnityEngine;

public class UITexture : MonoBehaviour
{
    public Color color = Color.white;
    public Texture mainTexture;
}

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;
    public int fontSize = 16;
}

/// <summary>Fades value from where it stands to the target alpha over the frames.</summary>
public class TweenAlpha : MonoBehaviour
{
    public float value = 1;
    float m_from;
    float m_to;
    float m_duration;
    float m_start_time;

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = go.GetComponent<TweenAlpha>();
        if (tween == null) tween = go.AddComponent<TweenAlpha>();
        tween.m_from = tween.value;
        tween.m_to = alpha;
        tween.m_duration = duration;
        tween.m_start_time = Time.time;
        tween.enabled = true;
        return tween;
    }

    void Update()
    {
        float t = m_duration > 0 ? (Time.time - m_start_time) / m_duration : 1;
        value = Mathf.Lerp(m_from, m_to, t);
        if (t >= 1) enabled = false;
    }
}
