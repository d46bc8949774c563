/*
 * Drives a one-off offer popup. Start sets the volumes and wires the exit and buy buttons, and
 * OnEnable starts two endless glow loops. Escape or the exit button closes the popup through
 * ExitPennyPackage, which hides it and the menu cull mask, sets MenuScene's ifperform flag and
 * restarts the start, continue and exit button animations. Buying calls Payment.Pay only while
 * UserData.IsGift("Penny") is false.
 */
using UnityEngine;
using System.Collections;

public class PennyPackageWindow : MonoBehaviour 
{
    public static PennyPackageWindow PennyPackageUI;
	public UISprite ExitPennyPackageButton;
	public UI2DSprite BuyPennyPackageButton;
    public AudioClip soundButton;
    public AudioSource ExitSound;

    public UITexture LightBlue;
    public UITexture LightStarOne;
    public UITexture LightStarTwo;

	void Awake()
	{
        PennyPackageUI = this;
	}
	
	void Start () 
	{
        audio.volume = UserData.Instance.Volume;
        // Both this component's own source and the separate exit source follow the stored volume.
        ExitSound.volume = UserData.Instance.Volume;
		UIEventListener.Get(ExitPennyPackageButton.gameObject).onClick = go => ExitPennyPackage();
        UIEventListener.Get(BuyPennyPackageButton.gameObject).onClick = BuyPennyPackage;
	}

    /// <summary>
    /// The light loops start each time the offer is shown, since hiding it stops them.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(LightBlueAnim());
        StartCoroutine(LightStarAnim());
    }
	
	// Update is called once per frame
	void Update () 
	{
        if( Input.GetKeyDown(KeyCode.Escape) )
        {
            ExitPennyPackage();
        }
	}
	public void ExitPennyPackage()
	{
        // The exit click plays on ExitSound, not on this object's default source.
        ExitSound.clip = soundButton;
        ExitSound.Play();

        // Turns the cull mask off and ifperform on, then restarts the three menu button
        // animations.
        MenuScene.Instance.PennyPackage.SetActive(false);
        MenuScene.Instance.CullMask.SetActive(false);
        MenuScene.Instance.ifperform = true;
        MenuScene.Instance.button_Start.GetComponent<ButtonItem>().StartButtonAnimation();
        MenuScene.Instance.button_Continue.GetComponent<ButtonItem>().StartButtonAnimation();
        MenuScene.Instance.button_Exit.GetComponent<ButtonItem>().StartButtonAnimation();
	}
    void BuyPennyPackage(GameObject obj)
    {
        audio.clip = soundButton;
        audio.Play();
        // Once the "Penny" gift is recorded, the buy button only plays its sound.
        if (!UserData.Instance.IsGift("Penny"))
        {
            Payment.Pay(7);
        }
    }

    IEnumerator LightBlueAnim()
    {
        while (true)
        {
            // Fades the blue light in over one second and out over the next, a two second cycle.
            var ta = UITweener.Begin<TweenAlpha>(LightBlue.gameObject, 1f);
            ta.enabled = true;
            ta.from = 0f;
            ta.to = 1f;
            yield return new WaitForSeconds(1f);
            ta = UITweener.Begin<TweenAlpha>(LightBlue.gameObject, 1f);
            ta.enabled = true;
            ta.from = 1f;
            ta.to = 0f;
            yield return new WaitForSeconds(1f);
        }
    }
    IEnumerator LightStarAnim()
    {
        while (true)
        {
            // Star one fades in over 0.3 seconds while turning from 0 to 30 degrees over 0.6
            // seconds, then fades out. After 0.4 seconds, star two does the same. One cycle lasts
            // 0.3 + 0.4 + 0.3 + 0.3 = 1.3 seconds.
            var ta = UITweener.Begin<TweenAlpha>(LightStarOne.gameObject, 0.3f);
            ta.enabled = true;
            ta.from = 0f;
            ta.to = 1f;
            var tr = UITweener.Begin<TweenRotation>(LightStarOne.gameObject, 0.6f);
            tr.enabled = true;
            tr.from = new Vector3(0f, 0f, 0f);
            tr.to = new Vector3(0f, 0f, +30f);
            yield return new WaitForSeconds(0.3f);
            ta = UITweener.Begin<TweenAlpha>(LightStarOne.gameObject, 0.3f);
            ta.enabled = true;
            ta.from = 1f;
            ta.to = 0f;
            yield return new WaitForSeconds(0.4f);
            ta = UITweener.Begin<TweenAlpha>(LightStarTwo.gameObject, 0.3f);
            ta.enabled = true;
            ta.from = 0f;
            ta.to = 1f;
            tr = UITweener.Begin<TweenRotation>(LightStarTwo.gameObject, 0.6f);
            tr.enabled = true;
            tr.from = new Vector3(0f, 0f, 0f);
            tr.to = new Vector3(0f, 0f, +30f);
            yield return new WaitForSeconds(0.3f);
            ta = UITweener.Begin<TweenAlpha>(LightStarTwo.gameObject, 0.3f);
            ta.enabled = true;
            ta.from = 1f;
            ta.to = 0f;
            yield return new WaitForSeconds(0.3f);
        }
    }
}
