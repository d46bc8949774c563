/*
 * Animates the battle scene's top bar. BarAnimation plays a fall sound, drops the big bar and stop
 * button from their PropsPosition.PropsFrom to PropsTo, then drops the small bar, with short
 * bounces around the rest position. BarReturnAnimation slides both bars and the button back out.
 * Update hides each leaf animation when it reaches atlas entry 9 and polls BlockMatrix.ifshock to
 * shake both bars. StopFunction opens the pause dialog only while BottomBar.ShowShop is true.
 */
using System.Collections;
using UnityEngine;

public class TopBar : MonoBehaviour
{
    public static TopBar TopUI;
    public UILabel ShowGetScore;
    public UILabel Level;
    public UILabel TargetScores;

    public UISprite Stopbutton;

    //Audio
    public AudioClip soundWoodFall;
    public AudioClip soundWoodShock;
    //bar
    public GameObject SmallBar;
    public GameObject BigBar;
    //bar's animation
    TweenPosition Smalltp;
    TweenPosition Bigtp;

    //StopButton
    private TweenPosition buttonStop;

    //Leavesslow
    public UISprite LeftLeaves;
    public UISprite RightLeaves;
    //Shock
    Vector3 RotationFrom = new Vector3(0, 0, 2);
    Vector3 RotationTo = new Vector3(0, 0, 0);
    /// <summary>
    /// Holds the small bar's name so BarShockAnimation can tell the two bars apart.
    /// </summary>
    private string BarName;
    //Getting the location
    private PropsPosition SmallScript;
    private PropsPosition BigScript;
    private PropsPosition stopScript;
    //Swaying animation
    private UISpriteAnimation LeftLevesAnim;
    private UISpriteAnimation RightLevesAnim;

    void Awake()
    {
        TopUI = this;
        LeftLevesAnim = LeftLeaves.GetComponent<UISpriteAnimation>();
        RightLevesAnim = RightLeaves.GetComponent<UISpriteAnimation>();
        SmallScript = SmallBar.GetComponent<PropsPosition>();
        BigScript = BigBar.GetComponent<PropsPosition>();
        stopScript = Stopbutton.GetComponent<PropsPosition>();
    }

    void Start()
    {
        StartCoroutine(BarAnimation());
        UIEventListener.Get(Stopbutton.gameObject).onClick = StopFunction;
        BarName = SmallBar.name;
        audio.volume = UserData.Instance.Volume;
    }

    void Update()
    {
        // Reaching atlas entry 9 ends the leaf drift. The leaf is made transparent, its animation
        // stops, and it rewinds to entry 0 so the next run starts from the first frame.
        if (LeftLeaves.spriteName == LeftLeaves.atlas.spriteList[9].name)
        {
            LeftLeaves.color = new Color(1, 1, 1, 0);
            LeftLevesAnim.enabled = false;
            LeftLeaves.spriteName = LeftLeaves.atlas.spriteList[0].name;
        }

        if (RightLeaves.spriteName == RightLeaves.atlas.spriteList[9].name)
        {
            RightLeaves.color = new Color(1, 1, 1, 0);
            RightLevesAnim.enabled = false;
            RightLeaves.spriteName = RightLeaves.atlas.spriteList[0].name;
        }

        //Shock crash
        if (BlockMatrix.ifshock)
        {
            audio.clip = soundWoodShock;
            audio.Play();
            StartCoroutine(BarShockAnimation(SmallBar));
            StartCoroutine(BarShockAnimation(BigBar));
        }
    }

    /// <summary>
    /// CarveUp the game
    /// </summary>
    private void StopFunction(GameObject Obj)
    {
        // ShowShop is false while the game is paused, so a second tap cannot reopen the dialog.
        if (!BottomBar.ShowShop)
        {
            return;
        }

        Debug.Log("the game need stop");
        BattleScene.FindStopWindow.SetActive(true);
        StopWindow.stopFunction.ShowStopWindow(gameObject);
    }

    /// <summary>
    /// Bar animation 
    /// </summary>
    public void ReturnBarAnimation()
    {
        StartCoroutine(BarAnimation());
    }

    /// <summary>
    /// With Value as 3 units of y, the timeline runs like this. At t=0 the big bar drops to -3 over
    /// 0.3 s. At 0.3 s it moves to +3 while the small bar drops to -4.5. At 0.4 s the big bar
    /// returns to rest, and at 0.5 s it moves to -1.5. At 0.6 s the big bar moves to +1.5 and the
    /// small bar to +4.5. At 0.7 s both return to rest.
    /// </summary>
    private IEnumerator BarAnimation()
    {
        audio.clip = soundWoodFall;
        audio.Play();

        Vector3 Value = new Vector3(0, 3, 0);
        Bigtp = UITweener.Begin<TweenPosition>(BigBar, 0.3f);
        Bigtp.enabled = true;
        Bigtp.from = BigScript.PropsFrom;
        Bigtp.to = BigScript.PropsTo - Value;        //buttonMove
        buttonStop = UITweener.Begin<TweenPosition>(Stopbutton.gameObject, 0.4f);
        buttonStop.enabled = true;
        buttonStop.from = stopScript.PropsFrom;
        buttonStop.to = stopScript.PropsTo;  
        //LeavesSlow
        LevesAnimation(LeftLevesAnim, LeftLeaves);
        LevesAnimation(RightLevesAnim, RightLeaves);

        yield return new WaitForSeconds(0.3f);
        Bigtp = UITweener.Begin<TweenPosition>(BigBar, 0.1f);
        Bigtp.enabled = true;
        Bigtp.from = BigScript.PropsTo - Value;
        Bigtp.to = BigScript.PropsTo + Value;
        // BarReturnAnimation deactivates the small bar, so it is reactivated here before its tween
        // starts.
        SmallBar.gameObject.SetActive(true);
        Smalltp = UITweener.Begin<TweenPosition>(SmallBar, 0.3f);
        Smalltp.from = SmallScript.PropsFrom;
        Smalltp.to = SmallScript.PropsTo - 1.5f * Value;//SmallBarValue

        yield return new WaitForSeconds(0.1f);
        Bigtp = UITweener.Begin<TweenPosition>(BigBar, 0.1f);
        Bigtp.enabled = true;
        Bigtp.from = BigScript.PropsTo + Value;
        Bigtp.to = BigScript.PropsTo;
        yield return new WaitForSeconds(0.1f);
        Bigtp = UITweener.Begin<TweenPosition>(BigBar, 0.1f);
        Bigtp.enabled = true;
        Bigtp.from = BigScript.PropsTo;
        Bigtp.to = BigScript.PropsTo - Value / 2;

        yield return new WaitForSeconds(0.1f);
        Bigtp = UITweener.Begin<TweenPosition>(BigBar, 0.1f);
        Bigtp.enabled = true;
        Bigtp.from = BigScript.PropsTo - Value / 2;
        Bigtp.to = BigScript.PropsTo + Value / 2;
        Smalltp = UITweener.Begin<TweenPosition>(SmallBar, 0.1f);
        Smalltp.from = SmallScript.PropsTo - 1.5f * Value;
        Smalltp.to = SmallScript.PropsTo + 1.5f * Value;

        yield return new WaitForSeconds(0.1f);
        Bigtp = UITweener.Begin<TweenPosition>(BigBar, 0.1f);
        Bigtp.enabled = true;
        Bigtp.from = BigScript.PropsTo + Value / 2;
        Bigtp.to = BigScript.PropsTo;

        Smalltp = UITweener.Begin<TweenPosition>(SmallBar, 0.1f);
        Smalltp.from = SmallScript.PropsTo + 1.5f * Value;
        Smalltp.to = SmallScript.PropsTo;
    }

    /// <summary>
    /// Leaves drifting
    /// </summary>
    private void LevesAnimation(UISpriteAnimation LevesAnim ,UISprite Leves)
    {
        LevesAnim.enabled = true;
        Leves.color = new Color(1, 1, 1, 1);
        LevesAnim.Reset();
        LevesAnim.framesPerSecond = 10;

    }

    public void ReturnBackAnimation()
    {
        StartCoroutine(BarReturnAnimation());
    }

    /// <summary>
    /// The small bar slides out over 0.5 s and is then deactivated. After that the big bar and the
    /// stop button retreat.
    /// </summary>
    private IEnumerator BarReturnAnimation()
    {
        Smalltp = UITweener.Begin<TweenPosition>(SmallBar, 0.5f);
        Smalltp.enabled = true;
        Smalltp.from = SmallScript.PropsTo;
        Smalltp.to = SmallScript.PropsFrom;
        yield return new WaitForSeconds(0.5f);
        SmallBar.gameObject.SetActive(false);
        Bigtp = UITweener.Begin<TweenPosition>(BigBar, 0.5f);
        Bigtp.enabled = true;
        Bigtp.from = BigScript.PropsTo;
        Bigtp.to = BigScript.PropsFrom;
        buttonStop = UITweener.Begin<TweenPosition>(Stopbutton.gameObject, 0.4f);
        buttonStop.enabled = true;
        buttonStop.from = stopScript.PropsTo;
        buttonStop.to = stopScript.PropsFrom;   
    }

    /// <summary>
    /// Shake
    /// </summary>
    private IEnumerator BarShockAnimation(GameObject Bar)
    {
        BlockMatrix.ifshock = false;
        // Runs six swings of 2 degrees about z, each going out and back in 0.08 s, for 0.48 s in
        // all.
        for (int i = 0; i < 6; i++)
        {
            int symble = 1;
            if (Bar.name == BarName)
            {
                symble = -1;
            }
            // The small bar tilts one way on even swings and the other way on odd ones, and the
            // big bar always tilts the opposite way. On swing 0 the small bar's factor is +1 and
            // the big bar's is -1.
            if (i%2==0)
            {
                symble *= -1;
            }
            TweenRotation Bartr = UITweener.Begin<TweenRotation>(Bar.gameObject, 0.04f);
            Bartr.enabled = true;
            Bartr.from = RotationTo;
            Bartr.to = symble*RotationFrom;
            yield return new WaitForSeconds(0.04f);
            Bartr = UITweener.Begin<TweenRotation>(Bar.gameObject, 0.04f);
            Bartr.enabled = true;
            Bartr.from = symble * RotationFrom;
            Bartr.to = RotationTo;
            yield return new WaitForSeconds(0.04f);
        }
    }
}
