using UnityEngine;
using System.Collections;

/// <summary>
/// Help panel that hides itself and its cull mask on exit, giving menu input back, and pops
/// slightly when shown.
/// </summary>
public class HelpWindow : MonoBehaviour 
{
    public static HelpWindow Instance;
    public UI2DSprite buttonExit;
    public AudioClip soundButton;
    public GameObject cullmask;
    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        //exit
        UIEventListener.Get(buttonExit.gameObject).onClick = ExitHelpWindow;
    }

    private void ExitHelpWindow(GameObject button)
    {
        // The menu's source plays the sound, since this window's own stops when it is hidden.
        MenuScene.Instance.audio.clip = soundButton;
        MenuScene.Instance.audio.Play();
        gameObject.SetActive(false);
        cullmask.SetActive(false);
        MenuScene.Instance.ifperform = true;
    }

    //animation
    public void ShowHelpWindow()
    {
        StartCoroutine(WindowAnimation());
    }

    /// <summary>
    /// Grows to 1.05 and back over 0.4 seconds without waiting for the second tween.
    /// </summary>
    IEnumerator WindowAnimation()
    {
        //first to max
        TweenScale ts = UITweener.Begin<TweenScale>(gameObject, 0.2f);
        ts.enabled = true;
        ts.from = new Vector3(1f, 1f, 1f);
        ts.to = new Vector3(1.05f, 1.05f, 1.05f);
        yield return new WaitForSeconds(0.2f);
        ts = UITweener.Begin<TweenScale>(gameObject, 0.2f);
        ts.enabled = true;
        ts.from = new Vector3(1.05f, 1.05f, 1.05f);
        ts.to = new Vector3(1f, 1f, 1f);
    }
}
