/*
 * Handles the props guides and the rewards for the three items Destroy, Return and Refresh, stored
 * in that index order (0, 1, 2). When a level is entered, RewardItem may play a fly-in animation
 * that adds one item. GameManager waits delayTime for it to finish. guideuseProps then opens a
 * hand-pointer guide that blocks winning, because it clears BlockMatrix.ifGuide. Clicking an item
 * closes the guide through ExitGuideProps and runs the item's BlockMatrix action. UserData records
 * each reward and guide once, and the count labels follow UserData through PropertyChanged.
 */
using UnityEngine;
using System.Collections;

public class GuideProps : MonoBehaviour {
	
	public static GuideProps Item; 
    public static bool PropsGuide = true;
    public UI2DSprite CullMask;
    public GameObject[] PropsWindow;
    public UISprite[] SpriteProps;
    public UILabel[] PropsNum;

    public GameObject GuideWindowHand;
    private Animator HandAnimation;
    
    //道具给与
    public GameObject[] Reward;
    private Animator PropsMain;
    private Animator PropsLight;
    private Animator PropsRing;
    public Sprite[] RewardProps;


    
    /// <summary>
    /// Slot positions of the three items. They are used both to place the guide hand and as the
    /// targets the reward icons fly to.
    /// </summary>
    private Vector3[] GuidePosition = new Vector3[3];
    private SpriteRenderer PropsSprite;

    public GameObject BlockCullMask;
    public float delayTime;

    public AudioClip soundRefresh;
    public AudioClip soundButton;

    /// <summary>
    /// Makes the deferred level-4 guide start at most once for the life of this component.
    /// </summary>
    private bool ifReturnOnce = false;

    void Awake() {
        Item = this;
        audio.volume = UserData.Instance.Volume;
    }

    /// <summary>
    /// Reward[0] holds the icon sprite and its move animator, Reward[2] the rotating light, and
    /// Reward[3] the disappear ring. Reward[1] is only shown, moved and hidden.
    /// </summary>
    void Start() {
		GuidePosition[0] = new Vector3(-9.12f, -0.84f, 0f);
		GuidePosition[1] = new Vector3(-8.92f, -0.91f, 0f);
		GuidePosition[2] = new Vector3(-8.71f, -0.89f, 0f);
		
		PropsSprite = Reward[0].GetComponent<SpriteRenderer>();
		PropsMain = Reward[0].GetComponent<Animator>();
		PropsLight = Reward[2].GetComponent<Animator>();
		PropsRing = Reward[3].GetComponent<Animator>();
		HandAnimation = GuideWindowHand.GetComponent<Animator>();
		
		UIEventListener.Get(SpriteProps[0].gameObject).onClick = DestrpyPropsClick;
		UIEventListener.Get(SpriteProps[1].gameObject).onClick = ReturnPropsClick;
		UIEventListener.Get(SpriteProps[2].gameObject).onClick = RefreshPropsClick;
		
		UserData.Instance.PropertyChanged += UserData_PropertyChanged;
		// A null event argument matches every branch of the handler, so all three counts are
		// filled in at start.
		UserData_PropertyChanged(this ,null);
    }

    /// <summary>
    /// Removes the handler added in Start, so later UserData changes do not reach this destroyed
    /// component.
    /// </summary>
    private void OnDestroy(){
    	UserData.Instance.PropertyChanged -= UserData_PropertyChanged;
    }

    private void UserData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
    	if(e == null || e.PropertyName == "ItemDestroy"){
       	 	PropsNum[0].text = UserData.Instance.ItemDestroy.ToString();
        }
        if(e == null || e.PropertyName == "ItemReturn"){
       	 	PropsNum[1].text = UserData.Instance.ItemReturn.ToString();
        }
        if(e == null || e.PropertyName == "ItemRefresh"){
       	 	PropsNum[2].text = UserData.Instance.ItemRefresh.ToString();
        }
    }

    //点击"消除1次"道具时
    private void DestrpyPropsClick(GameObject obj) {
        audio.clip = soundButton;
        audio.Play();
        ExitGuideProps(6);
    }

    //点击"挪动1次"道具时
    private void ReturnPropsClick(GameObject obj) {
        audio.clip = soundButton;
        audio.Play();
        ExitGuideProps(4);
        BlockMatrix.Instance.colReturnMove();
        BlockMatrix.Instance.ReturnMoving();
        BlockMatrix.Instance.Returnbarchange();
    }

    //点击"刷新"道具时
    private void RefreshPropsClick(GameObject obj) {
        audio.clip = soundRefresh;
        audio.Play();
        ExitGuideProps(2);
        BlockMatrix.Instance.RefreshFunction();
    }

    /// <summary>
    /// The Return guide waits for level 4 and for BlockMatrix to have at least one destroyed
    /// position. It returns early without setting ifReturnOnce, so the check repeats every frame
    /// until those conditions hold.
    /// </summary>
    void Update() {
        if(BlockMatrix.Instance.Destroyposition.Count > 0 && !ifReturnOnce) {
            if(UserData.Instance.IsGuide("GuideItemReturn") || GameManager.Instance.LevelObj != 4)
                return;
            Item.guideuseProps(4);
            ifReturnOnce = true;
        }
    }

    //第2、4、6关引导--你可使用道具  
    public void guideuseProps(int level) {
        switch(level) {
        case 6:
            if(!UserData.Instance.IsGuide("GuideItemDestroy")) {
                CullMask.gameObject.SetActive(true);
                PropsWindow[0].SetActive(true);
                GuideWindowHand.SetActive(true);
                GuideWindowHand.transform.position = GuidePosition[0] + new Vector3(0.07f,-0.04f,0f);
				HandAnimation.Play("GuideAnimation");
                BlockMatrix.Instance.ifGuide = false;
            }
            break;
        case 4:
            if(!UserData.Instance.IsGuide("GuideItemReturn")) {
                CullMask.gameObject.SetActive(true);
                PropsWindow[1].SetActive(true);
                GuideWindowHand.SetActive(true);
                GuideWindowHand.transform.position = GuidePosition[1] + new Vector3(0.07f,-0.04f,0f);
                HandAnimation.Play("GuideAnimation");
                BlockMatrix.Instance.ifGuide = false;
            }
            break;
        case 2:
            if(!UserData.Instance.IsGuide("GuideItemRefresh")) {
                CullMask.gameObject.SetActive(true);
                PropsWindow[2].SetActive(true);
                GuideWindowHand.SetActive(true);
                GuideWindowHand.transform.position = GuidePosition[2] + new Vector3(0.07f,-0.04f,0f);
                HandAnimation.Play("GuideAnimation");
                BlockMatrix.Instance.ifGuide = false;
            }
            break;
        }
    }

    //第2、4、6关引导完成后消失
    public void ExitGuideProps(int Level) {
        switch(Level) {
        case 6:
            if(!UserData.Instance.IsGuide("GuideItemDestroy")) {
                CullMask.gameObject.SetActive(false);
                PropsWindow[0].SetActive(false);
                BlockCullMask.SetActive(true);
                GuideWindowHand.transform.position = new Vector3(-8.4f, -0.11f,0f);
                BlockMatrix.Instance.ifUsefunction = true;
                BlockMatrix.Instance.PropsDestroyOnce = true;
            }
            break;
        case 4:
            if(!UserData.Instance.IsGuide("GuideItemReturn")) {
                CullMask.gameObject.SetActive(false);
                GuideWindowHand.SetActive(false);
                PropsWindow[1].SetActive(false);
                BlockMatrix.Instance.ifGuide = true;
                UserData.Instance.SetGuide("GuideItemReturn");
            }
            break;
        case 2:
            if(!UserData.Instance.IsGuide("GuideItemRefresh")) {
                CullMask.gameObject.SetActive(false);
                GuideWindowHand.SetActive(false);
                PropsWindow[2].SetActive(false);
                BlockMatrix.Instance.ifGuide = true;
                UserData.Instance.SetGuide("GuideItemRefresh");
            }
            break;
        case 0:
            if(!UserData.Instance.IsGuide("GuideItemDestroy")) {
                BlockCullMask.SetActive(false);
                GuideWindowHand.SetActive(false);
                BlockMatrix.Instance.ifGuide = true;
                UserData.Instance.SetGuide("GuideItemDestroy");
            }
            break;
        }
    }

    //第2、4、6关结束给与奖励
    public void ItemGive(int level) {
        StartCoroutine(RewardItem(level));
    }

    /// <summary>
    /// Called with the level being entered, so gameLevel - 1 is the level just passed. For example,
    /// entering level 2 gives 1, which grants Refresh; the level-2 guide then teaches it. Entering
    /// level 5 grants Return, and entering level 7 grants Destroy.
    /// </summary>
    private IEnumerator RewardItem(int gameLevel) {
        int level = gameLevel - 1;
        // Only a reward given now makes the level change wait for its animation.
        delayTime = 0f;
        switch(level) {
        case 5:
            if(!UserData.Instance.IsReward("ItemDestroy")) {
                // 3.2 s matches this coroutine's own waits, 2.8 + 0.4, after which the reward is
                // recorded.
                delayTime = 3.2f;
                StartCoroutine(RewardPropsFunction(0, GuidePosition[0]));
                yield return new WaitForSeconds(2.8f);
                // The count goes up at 2.8 s, after the icon's fly-in, which starts at 1.3 s and
                // ends at about 2.1 s.
                UserData.Instance.ItemDestroy += 1;
                yield return new WaitForSeconds(0.4f);
                UserData.Instance.SetReward("ItemDestroy");
            }
            break;
        case 3:
            if(!UserData.Instance.IsReward("ItemReturn")) {
                delayTime = 3.2f;
                StartCoroutine(RewardPropsFunction(1, GuidePosition[1]));
                yield return new WaitForSeconds(2.8f);
                UserData.Instance.ItemReturn += 1;
                yield return new WaitForSeconds(0.4f);
                UserData.Instance.SetReward("ItemReturn");
            }
            break;
        case 1:
            if(!UserData.Instance.IsReward("ItemRefresh")) {
                delayTime = 3.2f;
                StartCoroutine(RewardPropsFunction(2, GuidePosition[2]));
                yield return new WaitForSeconds(2.8f);
                UserData.Instance.ItemRefresh += 1;
                yield return new WaitForSeconds(0.4f);
                UserData.Instance.SetReward("ItemRefresh");
            }
            break;
        default:
            delayTime = 0f;
            break;
        }
    }

    //奖励道具动画
    private IEnumerator RewardPropsFunction(int num, Vector3 position) {
        CullMask.gameObject.SetActive(true);
        PropsSprite.sprite = RewardProps[num];
        PropsMain.enabled = true;
        PropsMain.Play("PropsMove");
        
        yield return new WaitForSeconds(0.5f);
        Reward[1].SetActive(true);
        Reward[2].SetActive(true);
        PropsLight.Play("Rotatinglight");
        iTween.ScaleFrom(Reward[2],new Vector3(0.18f,0.18f,0f),0.8f);
        
        yield return new WaitForSeconds(0.8f);
        PropsMain.enabled = false;
        iTween.MoveTo(Reward[0].gameObject,iTween.Hash("x", position.x,
                                                 "y", position.y,
                                                 "time",0.8f));
        iTween.MoveTo(Reward[1].gameObject,iTween.Hash("x", position.x,
                                                 "y", position.y,
                                                 "time",0.8f));
        iTween.MoveTo(Reward[2].gameObject,iTween.Hash("x", position.x,
                                                 "y", position.y,
                                                 "time",0.8f));
        iTween.ScaleTo(Reward[0],new Vector3(0.13f,0.13f,0f),0.8f);
        iTween.ScaleTo(Reward[2],new Vector3(0.13f,0.13f,0f),0.8f);
        
        yield return new WaitForSeconds(1f);
        CullMask.gameObject.SetActive(false);
        PropsSprite.sprite = null;
        PropsLight.SetBool("ifdisappear", true);
        Reward[3].transform.position = position;
        Reward[3].SetActive(true);
        PropsRing.Play("DisappearRing");
        Reward[1].SetActive(false);
        
        yield return new WaitForSeconds(0.5f);
        Reward[2].SetActive(false);
        // Puts the reward objects back at their start point, ready for the next reward.
        Reward[0].transform.position = new Vector3(-8.6f,0.065f,0f);
		Reward[1].transform.position = new Vector3(-8.6f,0.065f,0f);
		Reward[2].transform.position = new Vector3(-8.6f,0.065f,0f);
        yield return new WaitForSeconds(0.5f);
        Reward[3].SetActive(false);
    }

    /// <summary>
    /// Loops without end, restarting a 0.5 s fade-in of the item's "Label" child every 0.5 s. It
    /// runs until it is stopped or its object is disabled.
    /// </summary>
    private IEnumerator LabelAnimation(GameObject item) {
        while(true) {
            TweenAlpha ta = UITweener.Begin<TweenAlpha>(item.transform.Find("Label").gameObject,0.5f);
            ta.enabled = true;
            ta.from = 0f;
            ta.to = 1f;
            yield return new WaitForSeconds(0.5f);
        }
    }
	
}
