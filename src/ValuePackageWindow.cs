using System.Collections;
using UnityEngine;

/// <summary>
/// Value-pack offer in the menu: looping glow effects, a buy button and an exit that restores the
/// menu.
/// </summary>
public class ValuePackageWindow : MonoBehaviour
{
    public static ValuePackageWindow ValuePackageUI;
    public UISprite ExitValuePackageButton;
    public UI2DSprite BuyValuePackageButton;
    public AudioClip soundButton;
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
        // The exit sound plays through a separate source, so it is still heard once this window is
        // deactivated.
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

    /// <summary>
    /// Escape closes the offer from any state, even while it is hidden.
    /// </summary>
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
        // Restores the menu: hides the offer and the mask, re-enables menu input and replays the
        // three button animations.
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
        // The purchase only starts while the "Value" gift is not yet owned.
        if (!UserData.Instance.IsGift("Value"))
            Payment.Pay(8);
    }

    /// <summary>
    /// Loops until the object is disabled: fades in over 1 s, then out over 1 s.
    /// </summary>
    IEnumerator LightBlueAnim()
    {
        while (true)
        {
            TweenAlpha ta1 = UITweener.Begin<TweenAlpha>(LightBlue.gameObject, 1.0f);
            ta1.enabled = true;
            ta1.from = 0;
            ta1.to = 1;
            yield return new WaitForSeconds(1.0f);
            ta1 = UITweener.Begin<TweenAlpha>(LightBlue.gameObject, 1.0f);
            ta1.enabled = true;
            ta1.from = 1;
            ta1.to = 0;
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Each loop fades one star in over 0.3 s while it turns 30 degrees over 0.6 s, fades it out,
    /// waits, then does the same for the second star; about 1.3 s per loop.
    /// </summary>
    IEnumerator LightStarAnim()
    {
        while (true)
        {
            TweenAlpha ta2 = UITweener.Begin<TweenAlpha>(LightStarOne.gameObject, 0.3f);
            ta2.enabled = true;
            ta2.from = 0;
            ta2.to = 1;
            TweenRotation tr1 = UITweener.Begin<TweenRotation>(LightStarOne.gameObject, 0.6f);
            tr1.enabled = true;
            tr1.from = new Vector3(0, 0, 0);
            tr1.to = new Vector3(0, 0, 30);
            yield return new WaitForSeconds(0.3f);
            ta2 = UITweener.Begin<TweenAlpha>(LightStarOne.gameObject, 0.3f);
            ta2.enabled = true;
            ta2.from = 1;
            ta2.to = 0;
            yield return new WaitForSeconds(0.4f);
            TweenAlpha ta3 = UITweener.Begin<TweenAlpha>(LightStarTwo.gameObject, 0.3f);
            ta3.enabled = true;
            ta3.from = 0;
            ta3.to = 1;
            TweenRotation tr2 = UITweener.Begin<TweenRotation>(LightStarTwo.gameObject, 0.6f);
            tr2.enabled = true;
            tr2.from = new Vector3(0, 0, 0);
            tr2.to = new Vector3(0, 0, 30);
            yield return new WaitForSeconds(0.3f);
            ta3 = UITweener.Begin<TweenAlpha>(LightStarTwo.gameObject, 0.3f);
            ta3.enabled = true;
            ta3.from = 1;
            ta3.to = 0;
            yield return new WaitForSeconds(0.3f);
        }
    }
}
