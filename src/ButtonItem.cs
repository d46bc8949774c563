/*
 * Makes a UI sprite "breathe" by looping its scale between two values and moves that loop 0.1
 * larger on x and y while the pointer hovers or presses. Each state change stops the running loop
 * and starts a new one, because the loop never ends on its own.
 */
using UnityEngine;
using System.Collections;

public class ButtonItem : MonoBehaviour
{
    private UISprite button;
    public Vector3 ScaleFrom;
    public Vector3 ScaleTo;
    public float time;

    /// <summary>
    /// Added to x and y only, so z scale is left as it was.
    /// </summary>
    private Vector3 Gap = new Vector3(0.1f, 0.1f, 0);

    void Start()
    {
        button = gameObject.transform.GetComponent<UISprite>();
        // The first pass tweens from a scale of 1 to ScaleFrom; later passes go between ScaleTo
        // and ScaleFrom.
        StartCoroutine(ButtonGaspAnimation(button, ScaleFrom, ScaleTo, time, new Vector3(1f, 1f, 1f)));
    }
    void OnHover(bool selected)
    {
        if (selected)
        {
            // StopAllCoroutines must come first, or two endless loops would fight over the same
            // scale.
            StopAllCoroutines();
            StartCoroutine(ButtonGaspAnimation(button, ScaleFrom + Gap, ScaleTo + Gap, time,
                                               new Vector3(1, 1, 1) + Gap));
        }
        else
        {
            StopAllCoroutines();
            StartCoroutine(ButtonGaspAnimation(button, ScaleFrom, ScaleTo, time, new Vector3(1, 1, 1)));
        }
    }
    void OnPress(bool selected)
    {
        if (selected)
        {
            StopAllCoroutines();
            StartCoroutine(ButtonGaspAnimation(button, ScaleFrom + Gap, ScaleTo + Gap, time,
                                               new Vector3(1, 1, 1) + Gap));
        }
        else
        {
            StopAllCoroutines();
            StartCoroutine(ButtonGaspAnimation(button, ScaleFrom, ScaleTo, time, new Vector3(1, 1, 1)));
        }
    }

    private IEnumerator ButtonGaspAnimation(UISprite Button, Vector3 From, Vector3 To, float Time, Vector3 normal)
    {
        Vector3 Normal = normal;
        while (true)
        {
            // Example with ScaleFrom 1.1 and ScaleTo 0.9 while hovered: pass one goes from 1.1 to
            // 1.2, then to 1.0, and every later pass runs 1.0 to 1.2 to 1.0.
            TweenScale ScaleChange = TweenScale.Begin(Button.gameObject, Time, From);
            ScaleChange.enabled = true;
            ScaleChange.from = Normal;
            ScaleChange.to = From;
            yield return new WaitForSeconds(Time);
            ScaleChange = TweenScale.Begin(Button.gameObject, Time, To);
            ScaleChange.enabled = true;
            ScaleChange.from = From;
            ScaleChange.to = To;
            // From the second pass on, the loop starts from the last target, so there is no jump
            // back to normal.
            Normal = To;
            yield return new WaitForSeconds(Time);
        }
    }

    public void StopButtonAnimation()
    {
        StopAllCoroutines();
        // Stopping mid-tween would leave a partial scale, so the tween ends at once and scale is
        // reset to one.
        TweenScale.Begin(gameObject, 0f, Vector3.one);
        transform.localScale = Vector3.one;
    }

    public void StartButtonAnimation()
    {
        StopAllCoroutines();
        StartCoroutine(ButtonGaspAnimation(button, ScaleFrom, ScaleTo, time, new Vector3(1, 1, 1)));
    }
}
