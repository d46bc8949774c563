/*
 * Runs the level-failed dialog. It pops the window in, and its OK button either spends 8 gold to
 * restart from the score recorded for the last level or opens the shop. Cancel optionally uploads
 * the high score and returns to the menu. The shop and gold labels follow UserData changes while
 * the object lives.
 */
using System.ComponentModel;
using UnityEngine;
using System.Collections;
using GX;

public class FailWindow : MonoBehaviour
{
    public static FailWindow FailUI;

    public UI2DSprite buttonOK;
    public UI2DSprite buttonCancel;
    public AudioClip soundFail;
    public AudioClip soundButton;

    public HttpClient Http { get; private set; }

    //money number
    private UILabel ShopLabel;
    private UILabel GoldValue;

    public UISprite DizzySprite;
    public UISprite BlueCatSprite;

    public GameObject FailText;
    public GameObject FailShow;

    private Vector3 ScaleFrom = new Vector3(0f, 0f, 0f);
    private Vector3 ScaleTo = new Vector3(1.2f, 1.2f, 1.2f);
    private Vector3 ScaleNormal = new Vector3(1f, 1f, 1f);

    #region Monobehaviour function
    //----------------Initialization
    private void Awake()
    {
        // Set in Awake so other scripts can call ShowFailWindow before this object's Start runs.
        FailUI = this;
    }

    private void Start()
    {
        UIEventListener.Get(buttonOK.gameObject).onClick = SureFunction;
        UIEventListener.Get(buttonCancel.gameObject).onClick = CancleFunction;

        // Found by scene object name; these lookups require the named objects to exist, and
        // FailText is overwritten here by the "GameOver" object.
        ShopLabel = GameObject.Find("ShopLabel").GetComponent<UILabel>();
        GoldValue = GameObject.Find("GoldValue").GetComponent<UILabel>();
        FailText = GameObject.Find("GameOver").gameObject;

        UserData.Instance.PropertyChanged += UserData_PropertyChanged;
        UserData_PropertyChanged(this, null);
    }

    private void OnDestroy()
    {
        UserData.Instance.PropertyChanged -= UserData_PropertyChanged;
    }

    private void UserData_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e == null || e.PropertyName == "Gold")
        {
            // One gold value feeds both the shop label and the dialog's gold label.
            ShopLabel.text = GoldValue.text = UserData.Instance.Gold.ToString();
        }
    }
    #endregion
    //dialog fail function
    #region Button function
    private void SureFunction(GameObject obj)
    {
        audio.clip = soundButton;
        audio.Play();

        // The cull mask is shown first; on the paid path it is hidden again below, but when gold
        // is short it stays up behind the shop.
        BattleScene.LowCullMask.SetActive(true);
        if (UserData.Instance.Gold >= 8)//can use gold
        {
            GameObject.Find("Main Camera").GetComponent<AudioSource>().volume = 1;
            GameManager.Instance.audio.clip = null;
            GuideProps.Item.delayTime = 0;
            BottomBar.ShowShop = true;

            BlueCatSprite.gameObject.SetActive(false);
            DizzySprite.gameObject.SetActive(false);
            // The fail visuals are put back to their pre-show state so the next ShowFailWindow
            // starts from hidden.
            FailText.transform.localPosition = new Vector3(0f, 820f, 0f);
            FailShow.SetActive(false);
            FailShow.transform.localScale = Vector3.zero;
            BattleScene.LowCullMask.SetActive(false);

            // Lowering gold here raises PropertyChanged, which updates the two gold labels.
            UserData.Instance.Gold -= 8;

            // The board score, the game score and the top bar's label are all reset to the score
            // recorded for the last level before the level advances.
            BlockMatrix.Instance.ScoreObj = GameManager.Instance.RecodeLastLevelScore;
            GameManager.Instance.GetScore = GameManager.Instance.RecodeLastLevelScore;
            GameManager.Instance.LevelAuvance();
            TopBar.TopUI.ShowGetScore.text = GameManager.Instance.RecodeLastLevelScore.ToString();
        }
        else//can not use gold
        {
            ShopWindow.ShopUI.ShopUIClick();
        }
    }

    private void CancleFunction(GameObject obj)
    {
        audio.clip = soundButton;
        audio.Play();

        BlockMatrix.Instance.ifStop = false;
        if (GameManager.ifUploadData)
        {
            HttpRequest req = new HttpRequest("order-score", null);
            req["score"] = UserData.Instance.HighScore;
            StartCoroutine(Global.HTTP.Send(req, null));
        }
        // Loading waits 0.1 s, so the click sound and the upload coroutine start before the scene
        // change ends this object.
        StartCoroutine("DelayJumpScene");
    }

    private IEnumerator DelayJumpScene()
    {
        yield return new WaitForSeconds(0.1f);
        Application.LoadLevel(MenuScene.Name);
    }
    #endregion
    #region show window
    public void ShowFailWindow()//failwindow color function
    {
        StartCoroutine(FailWindowConditionChange());
    }

    private IEnumerator FailWindowConditionChange()
    {
        BattleScene.LowCullMask.SetActive(true);
        FailShow.SetActive(true);

        BlockMatrix.Instance.ifStop = false;
        // Clearing ShowShop makes the bottom bar ignore taps while this dialog is up.
        BottomBar.ShowShop = false;

        // Pops from scale 0 to 1.2 in 0.15 s, then settles to 1 in another 0.15 s, before the
        // character sprites and the "Over" clip appear.
        TweenScale stopScale = UITweener.Begin<TweenScale>(FailShow, 0.15f);
        stopScale.enabled = true;
        stopScale.from = ScaleFrom;
        stopScale.to = ScaleTo;
        yield return new WaitForSeconds(0.15f);
        stopScale = UITweener.Begin<TweenScale>(FailShow, 0.15f);
        stopScale.enabled = true;
        stopScale.from = ScaleTo;
        stopScale.to = ScaleNormal;
        yield return new WaitForSeconds(0.15f);

        BlueCatSprite.gameObject.SetActive(true);
        DizzySprite.gameObject.SetActive(true);

        FailText.animation.Play("Over");
    }
    #endregion
}
