/*
 * Runs the main menu: Start wires each button's click handler, new and continue games go to the
 * loading scene, a button toggles sound, and other buttons open popups. The public ifperform flag
 * works as a modal lock. Opening a popup clears it, and every handler that checks it returns early
 * while it is false. The confirm window's two buttons are the only handlers here that set it back.
 * Instance is a static handle that is set in Awake and cleared in OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class MenuScene : MonoBehaviour
{
    public UILabel HightScore;
    public UISprite button_Start;
    public UISprite button_Exit;
    public UISprite button_Continue;
    public UISprite button_volumn;
    public UI2DSprite window_sure;
    public UI2DSprite window_cancel;
    public GameObject PopupWindow;
    public GameObject ShowLogo;
    public UI2DSprite PennyPackageButton;
    public UI2DSprite ValuePackageButton;
    public GameObject PennyPackage;
    public GameObject Valuepackage;
    public GameObject CullMask;
    public UI2DSprite PropsButton;
    public AudioClip soundButton;
    public AudioClip soundShop;
    public UITexture buttonRanking;
    public UI2DSprite buttonHelp;

    public GameObject HelpWindowBase;
    public bool ifperform = true;

    /// <summary>
    /// These are paired squash and stretch scales: x grows while y shrinks, and then the reverse.
    /// The start button swings 4 percent, the other buttons 2 percent.
    /// </summary>
    readonly Vector3 ScaleFrom = new Vector3(1.02f, 0.98f, 1);
    readonly Vector3 ScaleTo = new Vector3(0.98f, 1.02f, 1);
    readonly Vector3 ScaleNormal = new Vector3(1, 1, 1);
    readonly Vector3 StartScaleFrom = new Vector3(1.04f, 0.96f, 1);
    readonly Vector3 StartScaleTo = new Vector3(0.96f, 1.04f, 1);

    public static string Name { get { return "MenuScene"; } }
    public static MenuScene Instance { get; private set; }
    private void Awake()
    {
        Instance = this;
        // A package button is hidden when IsGift returns true for its key, so that package cannot
        // be opened from the menu.
        if (UserData.Instance.IsGift("Value")) ValuePackageButton.gameObject.SetActive(false);
        if (UserData.Instance.IsGift("Penny")) PennyPackageButton.gameObject.SetActive(false);
        Application.targetFrameRate = 30;
        HightScore.GetComponent<UILabel>().text = UserData.Instance.HighScore.ToString();
    }
    private void OnDestroy()
    {
        Instance = null;
    }
    private void Start()
    {
        UpdateVolumn();
        UIEventListener.Get(button_volumn.gameObject).onClick = ChangeSoundVolume;
        UIEventListener.Get(button_Start.gameObject).onClick = NewGame;
        UIEventListener.Get(button_Continue.gameObject).onClick = ContinueButton;
        UIEventListener.Get(button_Exit.gameObject).onClick = ExitGame;
        UIEventListener.Get(window_sure.gameObject).onClick = NewGameSure;
        UIEventListener.Get(window_cancel.gameObject).onClick = NewGameCancel;
        UIEventListener.Get(PennyPackageButton.gameObject).onClick = PennyPackageItem;
        UIEventListener.Get(ValuePackageButton.gameObject).onClick = ValuePackageItem;
        UIEventListener.Get(PropsButton.gameObject).onClick = PropsWindowItem;
        // The ranking and help clicks go through other handlers. Only the help handler checks
        // ifperform.
        UIEventListener.Get(buttonRanking.gameObject).onClick = RankingWindow.RankingUI.ShowRankingWindow;
        UIEventListener.Get(buttonHelp.gameObject).onClick = (GameObject go) => HelpWindowItem();
        
        UpdateVolumn();
    }

    private void NewGameSure(GameObject obj)
    {
        PlaySound(soundButton);
        PopupWindow.gameObject.SetActive(false);
        // Clears the stored BlockMatrix so the new game does not reuse it.
        UserData.Instance.BlockMatrix = null;
        StartGame();
        ifperform = true;
    }

    private void NewGameCancel(GameObject obj)
    {
        PlaySound(soundButton);
        PopupWindow.gameObject.SetActive(false);
        ifperform = true;
    }

    private void ChangeSoundVolume(GameObject obj)
    {
        if (!ifperform)
        {
            return;
        }
        // Volume toggles between 0 and 1: a value of 0 becomes 1, and any other value becomes 0.
        if (UserData.Instance.Volume == 0)
        {
            UserData.Instance.Volume = 1;
        }
        else
        {
            UserData.Instance.Volume = 0;
        }
        UpdateVolumn();
    }

    private void UpdateVolumn()
    {
        int volume = UserData.Instance.Volume;
        button_volumn.spriteName = (volume == 0) ? "off" : "on";

        // Looks up the object named "Camera" and uses its AudioSource. The integer volume of 0 or
        // 1 is used directly as 0.0 or 1.0, and the music restarts only when unmuted.
        AudioSource audio = GameObject.Find("Camera").GetComponent<AudioSource>();
        audio.volume = volume;
        if (volume != 0)
            audio.Play();

        // Sets the same volume on the props window, on the children named "ValuePackage" and
        // "Penny", and on this object. The last assignment also writes it back to UserData.
        MenuPropsWindow.MenuPropsUI.audio.volume = volume;
        transform.Find("ValuePackage").audio.volume = volume;
        transform.Find("Penny").audio.volume = volume;
        base.audio.volume = UserData.Instance.Volume = volume;
    }

    private void NewGame(GameObject obj)
    {
        if (!ifperform)
        {
            return;
        }
        // With HalfWork set, a confirm popup appears and the menu locks instead of the game
        // starting at once. NewGameSure or NewGameCancel then unlocks it.
        if (UserData.Instance.HalfWork)
        {
            PlaySound(soundButton);
            PopupWindow.gameObject.SetActive(true);
            // The popup animates from 110 percent scale down to its set size over 0.5 s.
            iTween.ScaleFrom(PopupWindow.gameObject, new Vector3(1.1f, 1.1f, 1), 0.5f);
            ifperform = false;
        }
        else
        {
            StartGame();
        }
    }

    private void ContinueButton(GameObject obj)
    {
        if (!ifperform)
        {
            return;
        }
        // Continue goes to the loading scene without changing the stored Level. Without HalfWork,
        // it only plays the click sound.
        if (UserData.Instance.HalfWork)
        {
            UnityEngine.Application.LoadLevel(LoadingScene.Name);
        }
        else
        {
            PlaySound(soundButton);
            print("nocontinue");
        }

    }


    private void ExitGame(GameObject obj)
    {
        if (!ifperform)
        {
            return;
        }
        PlaySound(soundButton);
        EscapeQuit.ExitGame();
    }

    private void StartGame()
    {
        // Every new game starts at level 1, which the loading scene displays before it loads the
        // battle scene.
        UserData.Instance.Level = 1;
        UnityEngine.Application.LoadLevel(LoadingScene.Name);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Because ExitGame checks ifperform, Escape does nothing while a popup holds the lock.
            ExitGame(null);
        }
    }

    private void ButtonAnimation()
    {
        StartCoroutine(ButtonGaspAnimation(button_Start, StartScaleFrom, StartScaleTo, 0.8f));
        StartCoroutine(ButtonGaspAnimation(button_Continue, ScaleFrom, ScaleTo, 1.0f));
        StartCoroutine(ButtonGaspAnimation(button_Exit, ScaleFrom, ScaleTo, 1.0f));

    }
    /// <summary>
    /// Loops forever, each tween lasting Time seconds. The first pass goes from normal scale to
    /// From and then to To. After that, Normal becomes To, so later passes swing between To and
    /// From. With the start button's values, the scale goes from 1 to (1.04, 0.96) and then to
    /// (0.96, 1.04), giving a 1.6 s period.
    /// </summary>
    IEnumerator ButtonGaspAnimation(UISprite Button, Vector3 From, Vector3 To, float Time)
    {
        Vector3 Normal = ScaleNormal;
        while (true)
        {

            TweenScale ScaleChange = UITweener.Begin<TweenScale>(Button.gameObject, Time);
            ScaleChange.enabled = true;
            ScaleChange.from = Normal;
            ScaleChange.to = From;
            yield return new WaitForSeconds(Time);
            ScaleChange = UITweener.Begin<TweenScale>(Button.gameObject, Time);
            ScaleChange.enabled = true;
            ScaleChange.from = From;
            ScaleChange.to = To;
            Normal = To;
            Debug.Log("" + Button.name);
            yield return new WaitForSeconds(Time);
        }
    }
    private void PennyPackageItem(GameObject obj)
    {
        if (!ifperform) return;
        PlaySound(soundButton);

        ifperform = false;
        PennyPackage.SetActive(true);
        CullMask.SetActive(true);
        // The package window grows in from 120 percent scale over 0.4 s, over the activated cull
        // mask.
        iTween.ScaleFrom(PennyPackage, new Vector3(1.2f, 1.2f, 1), 0.4f);

        // Stops the breathing animation on the three main buttons through their ButtonItem
        // components while the package window is open.
        Instance.button_Start.GetComponent<ButtonItem>().StopButtonAnimation();
        Instance.button_Continue.GetComponent<ButtonItem>().StopButtonAnimation();
        Instance.button_Exit.GetComponent<ButtonItem>().StopButtonAnimation();
    }

    private void ValuePackageItem(GameObject obj)
    {
        if (!ifperform) return;
        PlaySound(soundButton);

        ifperform = false;
        Valuepackage.SetActive(true);
        CullMask.SetActive(true);
        iTween.ScaleFrom(Valuepackage, new Vector3(1.2f, 1.2f, 1), 0.4f);

        Instance.button_Start.GetComponent<ButtonItem>().StopButtonAnimation();
        Instance.button_Continue.GetComponent<ButtonItem>().StopButtonAnimation();
        Instance.button_Exit.GetComponent<ButtonItem>().StopButtonAnimation();
    }

    private void PropsWindowItem(GameObject button)
    {
        if (!ifperform) return;
        PlaySound(soundShop);
        // Plays the shop sound instead of the click sound. MenuPropsWindow opens its own window,
        // and this class adds the mask and the lock.
        MenuPropsWindow.MenuPropsUI.PropsUIClick();
        CullMask.SetActive(true);
        ifperform = false;
    }

    private void HelpWindowItem()
    {
        if (!ifperform) return;
        PlaySound(soundButton);
        HelpWindowBase.SetActive(true);
        CullMask.SetActive(true);
        // HelpWindowBase is activated before ShowHelpWindow is called on it.
        HelpWindow.Instance.ShowHelpWindow();
        ifperform = false;
    }

    private void PlaySound(AudioClip clip)
    {
        // All sounds share this object's single AudioSource, so a new clip cuts off the one
        // already playing.
        audio.clip = clip;
        audio.Play();
    }
}
