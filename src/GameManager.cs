/*
 * Runs the level flow: it tracks the score, detects the end of each round, opens the win or fail
 * window, and plays the animation that moves to the next level. Each frame, Update calls
 * ChangeScore, which copies the score and round state from BlockMatrix.Instance. When BlockMatrix
 * clears ifAddLevel, ChangeScore either levels up and starts Loading, or shows the fail window.
 * Loading later writes a set of BlockMatrix flags back to true to start the next round. The
 * progress bar is drawn through iTween value tweens that call Progressbar. GuideProps and
 * TopBar/BottomBar are driven at fixed delays along the way.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour {

    public GameObject ShowText;
    private UILabel ShowLevel;
    private UILabel ShowTarget;
    public GameObject Showbar;
        
    /// <summary>
    /// GetScore is copied from BlockMatrix.Instance.ScoreObj every frame. NeedScore is the target
    /// for LevelObj, read from table.TableLevel.
    /// </summary>
    public int GetScore;
    public int NeedScore;
    public int LevelObj = 1;
    private float extraScore;//两关间额外的分数
    private int divideScore;
    private int barscore;
    /// <summary>
    /// True while NeedScore still has to be reloaded for the current LevelObj. ChangeScore clears
    /// it after the reload and sets it again on a level-up.
    /// </summary>
    private bool ifAddScore = true;
    private bool ifAddLevel = true;

    public AudioClip soundWin;
    public AudioClip soundFail;
    public AudioClip soundOldRefresh;
    public int RecodeLastLevelScore;

    public GameObject WinWindow;
    public UISprite WinWindowBlueCat;
    public UISprite WinWindowLightItem;
    public UITexture WinWindowFloorItem;
    
    public bool ifwin;
    /// <summary>
    /// Lets ChangeScore handle the end of a round only once. It is cleared after a win or fail is
    /// handled and is set back to true only at the end of Loading.
    /// </summary>
    private bool ifFail = true;

    public static bool ifUploadData = false;//是否上传最高分数

    public static GameManager Instance { get; private set; }

    /// <summary>
    /// The order matters: the labels must be found before GameSecondEnter writes to them.
    /// </summary>
    void Awake() {
		ShowLevel = ShowText.transform.FindChild("Label_level").GetComponent<UILabel>();
		ShowTarget = ShowText.transform.FindChild("Label_score").GetComponent<UILabel>();
        Instance = this;
        GameSecondEnter();
        StartCoroutine(InitGame());
        ChangeVolume();
    }

    void Update() {
        ChangeScore();
        // The win window opens only when the target is met, ifwin is set, and BlockMatrix reports
        // both ifStop and ifGuide. Clearing ifwin stops it from reopening on every frame. While a
        // props guide is open, ifGuide is false, so the window waits.
        if(GetScore >= NeedScore) {
            if(ifwin && BlockMatrix.Instance.ifStop && BlockMatrix.Instance.ifGuide) {
                audio.clip = soundWin;
                audio.Play();
                WinWindow.SetActive(true);
                WinWindow.animation.Play("win");
                StartCoroutine(WinAnimation());
                ifwin = false;
            }
        }
    }

    /// <summary>
    /// Timeline: the cat animates at 0 s, the floor and light items appear at 0.3 s, the cat and
    /// floor fade out over 0.3 s starting at 0.6 s, and all three are hidden at 1.7 s.
    /// </summary>
    private IEnumerator WinAnimation() {
        //大猫动画，图标动画
        WinWindowBlueCat.gameObject.SetActive(true);
        WinWindowBlueCat.color = new Color(1f, 1f, 1f, 1f);
        UISpriteAnimation catanim = WinWindowBlueCat.GetComponent<UISpriteAnimation>();
        catanim.Reset();
        catanim.framesPerSecond = 17;
        
        yield return new WaitForSeconds(0.3f);
        WinWindowFloorItem.gameObject.SetActive(true);
        WinWindowLightItem.gameObject.SetActive(true);
        WinWindowFloorItem.color = new Color(1f, 1f, 1f, 1f);
        UISpriteAnimation lightanim = WinWindowLightItem.GetComponent<UISpriteAnimation>();
        lightanim.Reset();
        lightanim.framesPerSecond = 13;
        
        yield return new WaitForSeconds(0.3f);
        TweenAlpha bluecat = UITweener.Begin<TweenAlpha>(WinWindowBlueCat.gameObject,0.3f);
        bluecat.enabled = true;
        bluecat.from = 1f;
        bluecat.to = 0f;
        
        TweenAlpha itemfloor = UITweener.Begin<TweenAlpha>(WinWindowFloorItem.gameObject, 0.3f);
        itemfloor.enabled = true;
        itemfloor.from = 1f;
        itemfloor.to = 0f;
        
        yield return new WaitForSeconds(0.3f);
        yield return new WaitForSeconds(0.8f);
        WinWindowBlueCat.gameObject.SetActive(false);
        WinWindowFloorItem.gameObject.SetActive(false);
        WinWindowLightItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs only when UserData.HalfWork is set. It restores the level, target and score from
    /// UserData, then redraws the bar and the top and centre labels.
    /// </summary>
    private void GameSecondEnter() {
        if(!UserData.Instance.HalfWork)
            return;
        
        LevelObj = UserData.Instance.Level;
        NeedScore =  table.TableLevel.GetScore(LevelObj);
        
        BlockMatrix.Instance.ScoreObj = UserData.Instance.GetScoreObj;
        Barcontrolfunction();
        TopBar.TopUI.ShowGetScore.text = BlockMatrix.Instance.ScoreObj.ToString();
        TopBar.TopUI.Level.text = LevelObj.ToString();
        TopBar.TopUI.TargetScores.text = NeedScore.ToString();
		ShowLevel.text = "the  level  "+LevelObj.ToString();
		ShowTarget.text = " "+NeedScore.ToString();
    }

    //音量控制
    private void ChangeVolume() {
        int volume = UserData.Instance.Volume;
        
        GameObject.Find("Main Camera").GetComponent<AudioSource>().volume = volume;
        GameObject.Find("Main Camera").GetComponent<AudioSource>().Play();
        
        GameObject.Find("Panel").GetComponent<AudioSource>().volume = volume;
        BlockMatrix.Instance.audio.volume = volume;
        audio.volume = volume;
        GameObject.Find("ExtraSounds").audio.volume = volume;
        GameObject.Find("CheerSounds").audio.volume = volume;
    }

    /// <summary>
    /// Bar math for a score below the target: level 1 uses a 1000-point bar, and level L ≥ 2
    /// subtracts 1000 + (L-2)*2000 and uses a 2000-point bar. For example, level 4 with score 5500
    /// gives 5500 - 4000 - 1000 = 500, and 500 / 2000 = 0.25.
    /// </summary>
    private void Barcontrolfunction() {
        if(NeedScore <= BlockMatrix.Instance.ScoreObj) {
            ifwin = true;
            BlockMatrix.Instance.isonce = false;
            BlockMatrix.Instance.barScale = 1f;
            Showbar.transform.GetComponent<UISprite>().fillAmount = 1f;
        } else {
            if(LevelObj == 1) {
                divideScore = 1000;
                barscore = BlockMatrix.Instance.ScoreObj;
            } else if(LevelObj == 2) {
                divideScore = 2000;
                barscore = BlockMatrix.Instance.ScoreObj - 1000;
            } else {
                divideScore = 2000;
                barscore = BlockMatrix.Instance.ScoreObj - (LevelObj - 2) * 2000
                - 1000;
            }
            // iTween calls Progressbar by name on every update, so that method must keep its name
            // and its float parameter.
            iTween.ValueTo(gameObject,iTween.Hash("from",BlockMatrix.Instance.barScale,
            "to",(float)barscore / divideScore,
            "time",1,
            "onUpdate","Progressbar"));
            BlockMatrix.Instance.barScale += (float)barscore / divideScore;
        }
    }

    //数据持久化
    private void AddScore() {
        if(UserData.Instance.HighScore < GetScore) {
            ifUploadData = true;
            UserData.Instance.HighScore = GetScore;
        }
    }

    //切关时处理判断
    private void ChangeScore() {
        GetScore = BlockMatrix.Instance.ScoreObj;
        ifAddLevel = BlockMatrix.Instance.ifAddLevel;
        if(ifAddScore) {
            NeedScore = table.TableLevel.GetScore(LevelObj);
            ifAddScore = false;
        }
        if(!ifAddLevel && ifFail) {
            if(GetScore >= NeedScore) {
                LevelObj ++;
                // The level is capped at 50, so finishing level 50 loads level 50 again.
                if(LevelObj >= 50) {
                    LevelObj = 50;
                }
                UserData.Instance.Level = LevelObj;
                StartCoroutine(Loading());
                RecodeLastLevelScore = GetScore;
                // Stores the finished level's target so that Controlbarstate can show only the
                // points scored beyond it.
                extraScore = NeedScore;
                ifAddScore = true;
            } else {
                GameObject.Find("Main Camera").GetComponent<AudioSource>().volume = 0f;
                audio.clip = soundFail;
                audio.Play();
                FailWindow.FailUI.ShowFailWindow();
            }
            AddScore();
            ifFail = false;
        }
    }

    /// <summary>
    /// Shows the points beyond the last target on a 2000-point bar. For example, with a target of
    /// 3000 and a score of 3400, 400 / 2000 = 0.2, so the bar tweens from full down to 0.2. An
    /// overflow of 2000 or more skips the tween and leaves barScale unchanged.
    /// </summary>
    private void Controlbarstate() {
        if((GetScore - extraScore) / 2000f < 1f)
        {
            iTween.ValueTo(gameObject,iTween.Hash("from",1f,
                                            "to",(GetScore - extraScore) / 2000f,
                                            "time",1f,
                                            "onUpdate","Progressbar"));
            BlockMatrix.Instance.barScale = (GetScore - extraScore) / 2000f;
            BlockMatrix.Instance.isControlbar = true;
        }
        // This is an exact float comparison, so it passes only when barScale holds exactly 1.
        if(BlockMatrix.Instance.barScale == 1f) {
            BlockMatrix.Instance.isControlbar = false;
            BlockMatrix.Instance.isonce = false;
            ifwin = true;
        }
    }

    //主界面死亡-------->下一级
    public void LevelAuvance() {
       StartCoroutine(Loading());
    }

    //下一级开场动画
    private IEnumerator Loading() {
        // StartCoroutine runs RewardItem up to its first yield before returning. That is why
        // delayTime is already set for this level when the next line reads it.
        GuideProps.Item.ItemGive(LevelObj);
        yield return new WaitForSeconds(GuideProps.Item.delayTime + 0.2f);
        WinWindow.SetActive(false);
        WinWindow.transform.position = new Vector3(-8.65f,0.2f,0f);
        TopBar.TopUI.ReturnBackAnimation();
        BottomBar.ButtonUI.ReturnBackAnimation();
        
        yield return new WaitForSeconds(1.3f);
        // Runs after the bars have animated back, so the progress bar is redrawn for the new
        // level.
        Controlbarstate();
        
        ShowLevel.text = "关卡  "+LevelObj.ToString();
        // NeedScore was already reloaded for the new level one frame after ChangeScore set
        // ifAddScore, well before this point.
        ShowTarget.text = NeedScore.ToString();
        LabelAnimation(BlockMatrix.Instance.ShowTextWidth,0);
        
        audio.clip = soundOldRefresh;
        audio.Play();
        
        yield return new WaitForSeconds(1.2f);
        LabelAnimation(0,-BlockMatrix.Instance.ShowTextWidth);
        yield return new WaitForSeconds(0.4f);
        BlockMatrix.Instance.CopyObject();
        
        //UI
        TopBar.TopUI.Level.text = LevelObj.ToString();
        TopBar.TopUI.TargetScores.text = NeedScore.ToString();
        TopBar.TopUI.ReturnBarAnimation();
        BottomBar.ButtonUI.ReturnLotusLeafAnimation();
        
        yield return new WaitForSeconds(1f);
        iTween.ScaleFrom(TopBar.TopUI.TargetScores.gameObject, new Vector3(1f,1f,1f),2.5f);
        yield return new WaitForSeconds(0.2f);
        ShowText.transform.localPosition = new Vector3(BlockMatrix.Instance.ShowTextWidth, 0f, 0f);
        yield return new WaitForSeconds(0.5f);
        // Reopens play by resetting BlockMatrix's round flags and ifFail, so that ChangeScore can
        // judge the next round.
        BlockMatrix.Instance.ifDelay = false;
        BlockMatrix.Instance.ifAddLevel = true;
        BlockMatrix.Instance.ifControl = true;
        BlockMatrix.Instance.ifStop = true;
        BlockMatrix.Instance.isonce = true;
        ifFail = true;
        
        // The level-4 guide is not shown here. GuideProps.Update starts it once BlockMatrix
        // records a destroyed position.
        if(LevelObj != 4)
            GuideProps.Item.guideuseProps(LevelObj);
    }

    //进如游戏开始时的开场动画
    private IEnumerator InitGame() {
        // Parks the level label at ShowTextWidth and sets ifStop, then after one second pops the
        // target-score label.
        Debug.Log("Screen.width" + Screen.width + "BlockMatrix.Instance.ShowTextWidth" + BlockMatrix.Instance.ShowTextWidth);
        ShowText.transform.localPosition = new Vector3(BlockMatrix.Instance.ShowTextWidth,0f,0f);
        BlockMatrix.Instance.ifStop = true;
        yield return new WaitForSeconds(1f);
        iTween.ScaleFrom(TopBar.TopUI.TargetScores.gameObject, new Vector3(1f,1f,1f),2.5f);
    }

    //目标标签动画
    private void LabelAnimation(int positionfrom_x, int positionto_x) {
        TweenPosition position = UITweener.Begin<TweenPosition>(ShowText, 0.2f);
        position.enabled = true;
        position.from = new Vector3(positionfrom_x, 0f, 0f);
        position.to = new Vector3(positionto_x, 0f, 0f);
        position.ResetToBeginning();
    }

    private void Progressbar(float scaleBar) {
        Showbar.transform.GetComponent<UISprite>().fillAmount = scaleBar;
    }

}
