/*
 * Runs a value-pack offer popup on the menu scene. Start sets both audio volumes and wires the
 * exit and buy buttons, and Escape also exits. OnEnable starts two endless effect loops: a blue
 * glow and two stars. Exiting hides the popup and the mask through MenuScene, gives menu input
 * back and restarts the start, continue and exit button animations. Buying calls Payment.Pay(8)
 * only when UserData does not already record the "Value" gift.
 */
using System.Collections;
using UnityEngine;

public class ValuePackageWindow : MonoBehaviour
{
    public static ValuePackageWindow ValuePackageUI;
    public UISprite ExitValuePackageButton;
    public UI2DSprite BuyValuePackageButton;
    public AudioClip soundButton;
    /// <summary>
    /// A separate source for the exit click, whose volume is also set in Start.
    /// </summary>
    public AudioSource ExitSound;

    //Special Effects
    public UITexture LightBlue;
    public UITexture LightStarOne;
    public UITexture LightStarTwo;

    void Awake()
    {
        ValuePackageUI = this;
    }

    void Start()
    {
        audio.volume = UserData.Instance.Volume;
        ExitSound.volume = UserData.Instance.Volume;
        UIEventListener.Get(ExitValuePackageButton.gameObject).onClick = go => {ExitValuePackage();};
        UIEventListener.Get(BuyValuePackageButton.gameObject).onClick = BuyValuePackage;
    }

    /// <summary>
    /// The glow and star loops start each time the offer is shown, since hiding it stops them.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(LightBlueAnim());
        StartCoroutine(LightStarAnim());
    }

    void Update()
    {
        //return key exit
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ExitValuePackage();
        }
    }

    /// <summary>
    /// outside value npc
    /// </summary>
    public void ExitValuePackage()
    {
        ExitSound.clip = soundButton;
        ExitSound.Play();
        MenuScene.Instance.Valuepackage.SetActive(false);
        MenuScene.Instance.CullMask.SetActive(false);
        MenuScene.Instance.ifperform = true;
        MenuScene.Instance.button_Start.GetComponent<ButtonItem>().StartButtonAnimation();
        MenuScene.Instance.button_Continue.GetComponent<ButtonItem>().StartButtonAnimation();
        MenuScene.Instance.button_Exit.GetComponent<ButtonItem>().StartButtonAnimation();
    }

    private void BuyValuePackage(GameObject obj)
    {
        audio.clip = soundButton;
        audio.Play();
        // An already-owned "Value" gift still plays the click but starts no payment.
        if (!UserData.Instance.IsGift("Value"))
            Payment.Pay(8);
    }

    /// <summary>
    /// Repeats a 2 s cycle: the glow fades in over 1 s, then fades out over 1 s.
    /// </summary>
    IEnumerator LightBlueAnim()
    {
        while (true)
        {
            TweenAlpha ta = UITweener.Begin<TweenAlpha>(LightBlue.gameObject, 1.0f);
            ta.enabled = true;
            ta.from = 0;
            ta.to = 1;
            yield return new WaitForSeconds(1.0f);
            ta = UITweener.Begin<TweenAlpha>(LightBlue.gameObject, 1.0f);
            ta.enabled = true;
            ta.from = 1;
            ta.to = 0;
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Each 1.3 s cycle runs as follows. Star one fades in over 0.3 s while it turns 30 degrees
    /// over 0.6 s, and fades out from 0.3 s. Star two does the same from 0.7 s and fades out from
    /// 1.0 s, and the loop restarts at 1.3 s.
    /// </summary>
    IEnumerator LightStarAnim()
    {
        while (true)
        {
            TweenAlpha starOneAlpha = UITweener.Begin<TweenAlpha>(LightStarOne.gameObject, 0.3f);
            starOneAlpha.enabled = true;
            starOneAlpha.from = 0;
            starOneAlpha.to = 1;
            TweenRotation starOneRotation = UITweener.Begin<TweenRotation>(LightStarOne.gameObject, 0.6f);
            starOneRotation.enabled = true;
            starOneRotation.from = new Vector3(0, 0, 0);
            starOneRotation.to = new Vector3(0, 0, 30);
            yield return new WaitForSeconds(0.3f);
            starOneAlpha = UITweener.Begin<TweenAlpha>(LightStarOne.gameObject, 0.3f);
            starOneAlpha.enabled = true;
            starOneAlpha.from = 1;
            starOneAlpha.to = 0;
            yield return new WaitForSeconds(0.4f);
            TweenAlpha starTwoAlpha = UITweener.Begin<TweenAlpha>(LightStarTwo.gameObject, 0.3f);
            starTwoAlpha.enabled = true;
            starTwoAlpha.from = 0;
            starTwoAlpha.to = 1;
            TweenRotation starTwoRotation = UITweener.Begin<TweenRotation>(LightStarTwo.gameObject, 0.6f);
            starTwoRotation.enabled = true;
            starTwoRotation.from = new Vector3(0, 0, 0);
            starTwoRotation.to = new Vector3(0, 0, 30);
            yield return new WaitForSeconds(0.3f);
            starTwoAlpha = UITweener.Begin<TweenAlpha>(LightStarTwo.gameObject, 0.3f);
            starTwoAlpha.enabled = true;
            starTwoAlpha.from = 1;
            starTwoAlpha.to = 0;
            yield return new WaitForSeconds(0.3f);
        }
    }
}
