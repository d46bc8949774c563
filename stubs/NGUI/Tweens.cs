// Stand-in for NGUI's tweeners (UITweener, TweenPosition, TweenScale, TweenAlpha,
// TweenRotation): linear from/to over duration after delay, on the simulated clock.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float delay;
    public float duration = 1f;
    float m_start;

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        var tween = go.GetComponent<T>() ?? go.AddComponent<T>();
        tween.duration = duration;
        tween.m_start = Time.time;
        tween.enabled = true;
        return tween;
    }

    public void ResetToBeginning()
    {
        m_start = Time.time;
        Sample(0f);
    }

    /// <summary>
    /// Plays once and linearly on Time.time, unlike NGUI's UITweener, which also offers an
    /// animation curve and Loop or PingPong styles.
    /// </summary>
    void Update()
    {
        float elapsed = Time.time - m_start - delay;
        if (elapsed < 0) return;
        float factor = duration <= 0 ? 1f : Mathf.Clamp01(elapsed / duration + 1e-4f);
        Sample(factor);
        if (factor >= 1f) enabled = false;
    }

    protected abstract void Sample(float factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Sample(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void Sample(float f) { transform.localScale = Vector3.Lerp(from, to, f); }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        var tween = Begin<TweenScale>(go, duration);
        tween.from = go.transform.localScale;
        tween.to = scale;
        return tween;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from, to;
    protected override void Sample(float f) { transform.localEulerAngles = Vector3.Lerp(from, to, f); }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;

    protected override void Sample(float f)
    {
        var widget = GetComponent<UIWidget>();
        if (widget != null) widget.color.a = Mathf.Lerp(from, to, f);
    }
}
