/*
 * Runs the battle screen's bottom bar: it shows gold and the destroy, return and refresh item
 * counts, reacts to taps on the gold and item buttons, and plays the bar's entrance, swing and
 * bounce animations. Start wires the click listeners and caches two sprite names that the entrance
 * coroutine later uses to tell the buttons apart. It then subscribes to UserData and fills every
 * label before the entrance plays. The repeating gold glint and item bounce are cancelled by
 * Update while BlockMatrix.Instance.ifStop is false and rescheduled when it turns true. The static
 * ShowShop flag gates every button and is cleared whenever a shop or props window opens. Item use
 * is handed to BlockMatrix, and a zero count opens the props window instead.
 */
using System.ComponentModel;
using UnityEngine;
using System.Collections;
using GX;

public class BottomBar : MonoBehaviour
{
    /// <summary>
    /// Set in Start to the live instance so other scripts can reach the bar without a scene lookup.
    /// </summary>
    public static BottomBar ButtonUI;
    /// <summary>
    /// Shared gate for every button here: while false, all four click handlers return at once. It
    /// is cleared when a shop or props window opens, and FailWindow sets it back to true on
    /// continue and to false while its window shows.
    /// </summary>
    public static bool ShowShop;
    /// <summary>
    /// Static click counter for the destroy button, so its on/off state is shared by every
    /// BottomBar instance.
    /// </summary>
    public static int CountClick;

    public UILabel GetGoldNum;
    public UISprite AddGold;
    public UISprite GoldIcon;

    public UISprite PropsDestroy;
    public UISprite PropsReturn;
    public UISprite PropsRefresh;

    public UISprite GoldAnim;
    /// <summary>
    /// Sprite names captured in Start, before the entrance plays; LotusLeafAnimation compares
    /// against them to leave the gold sprite's pivot alone and to mirror the return sprite's pivot.
    /// </summary>
    private string GoldName;
    private string ReturnName;

    public AudioClip soundButton;
    public AudioClip soundFruits;
    public AudioClip soundRefresh;
    public AudioClip soundShop;

    //connect property show
    public UILabel DestroyNum;
    public UILabel ReturnNum;
    public UILabel RefreshNum;

    /// <summary>
    /// Objects moved back by ReturnBackAnimation; each one needs a PropsPosition component.
    /// </summary>
    public GameObject[] PropsItem;
    private float RecodeTime;
    /// <summary>
    /// Records whether the idle animations are currently cancelled, so Update cancels or
    /// reschedules them once per change of ifStop rather than every frame.
    /// </summary>
    bool ischange;

    #region Monobehaviour function
    private IEnumerator Start()//Initialization
    {
        audio.volume = UserData.Instance.Volume;

        ButtonUI = this;
        ShowShop = true;
        //add gold button navigator
        UIEventListener.Get(AddGold.gameObject).onClick = GoldFunction;

        //props button
        UIEventListener.Get(PropsDestroy.gameObject).onClick = PropsDestroyFunction;
        UIEventListener.Get(PropsReturn.gameObject).onClick = PropsReturnFunction;
        UIEventListener.Get(PropsRefresh.gameObject).onClick = PropsRefreshFunction;

        // These two reads must come before ReturnLotusLeafAnimation below, which tests sprite
        // names against them.
        GoldName = GoldAnim.spriteName;
        ReturnName = PropsReturn.spriteName;

        UserData.Instance.PropertyChanged += UserData_PropertyChanged;
        // A null event argument makes the handler refresh all four labels at once.
        UserData_PropertyChanged(this, null);

        // Started from the already-set initial rotations: 3 degrees for the items, with the return
        // leaf mirrored, and 1.5 for gold.
        ReturnLotusLeafAnimation();

        //GoldAnim
        yield return new WaitForSeconds(1);
        this.GoldIcon.GetComponent<UISpriteAnimation>().enabled = true;
        // Both repeats first fire 10 s after this point, then every 10 s.
        InvokeRepeating("GoldAnimation", 10, 10);

        //Props bounce
        InvokeRepeating("PropsBounce", 10, 10);
    }

    private void OnDestroy()
    {
        UserData.Instance.PropertyChanged -= UserData_PropertyChanged;
    }

    //show information
    private void UserData_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Each block refreshes one label when its property is named, and all of them run when e is
        // null.
        if (e == null || e.PropertyName == "Gold")
        {
            GetGoldNum.text = UserData.Instance.Gold.ToString();
        }

        if (e == null || e.PropertyName == "ItemDestroy")
        {
            DestroyNum.text = UserData.Instance.ItemDestroy.ToString();
        }

        if (e == null || e.PropertyName == "ItemReturn")
        {
            ReturnNum.text = UserData.Instance.ItemReturn.ToString();
        }

        if (e == null || e.PropertyName == "ItemRefresh")
        {
            RefreshNum.text = UserData.Instance.ItemRefresh.ToString();
        }
    }

    private void Update()
    {
        // The sixth sprite in the atlas list acts as the end of one glint: the icon is set back to
        // the first sprite and its animation switched off, so each GoldAnimation call plays a
        // single pass.
        if (this.GoldIcon.spriteName == this.GoldIcon.atlas.spriteList[5].name)
        {
            this.GoldIcon.spriteName = this.GoldIcon.atlas.spriteList[0].name;
            this.GoldIcon.GetComponent<UISpriteAnimation>().enabled = false;
        }

        // When play stops (ifStop false), both idle repeats are cancelled once; when ifStop turns
        // true again, they are rescheduled, with the bounce now repeating every 30 s instead of
        // 10.
        if (BlockMatrix.Instance.ifStop == false&&ischange==false)
        {
            CancelInvoke("PropsBounce");
            CancelInvoke("GoldAnimation");
            ischange = true;
        }

        else if (BlockMatrix.Instance.ifStop == true&&ischange==true)
        {
            InvokeRepeating("GoldAnimation", 10, 10);
            InvokeRepeating("PropsBounce", 10, 30);
            ischange = false;
        }
    }

    #endregion
    #region Button function    
    private void GoldAnimation()
    {
        UISpriteAnimation AmiationSprite = this.GoldIcon.GetComponent<UISpriteAnimation>();
        AmiationSprite.enabled = true;
        // Reset starts the glint from its first frame, and loop false lets Update catch the end
        // frame.
        AmiationSprite.Reset();
        AmiationSprite.framesPerSecond = 10;
        AmiationSprite.loop = false;
    }

    private void GoldFunction(GameObject obj)
    {
        if (ShowShop == false)
            return;
        audio.clip = soundShop;
        audio.Play();
        // Add gold
        if (UserData.Instance.Gold >= 0 && ShowShop == true)
        {
            ShopWindow.ShopUI.ShopUIClick();
            BlockMatrix.Instance.ifStop = false;
            BlockMatrix.ifGoldWindow = true;
            ShowShop = false;
        }
    }

    private void PropsDestroyFunction(GameObject obj)
    {
        if (ShowShop == false)
            return;
        //destroy prop
        // Use Destroy function
        if (UserData.Instance.ItemDestroy > 0)
        {
            audio.clip = soundFruits;
            audio.Play();
            // Taps toggle destroy mode: the first tap sets ifUsefunction and CountClick to 1 and
            // enlarges the button to 1.05; a second tap makes CountClick 2, clears both and
            // shrinks it back to 1.
            CountClick++;
            BlockMatrix.Instance.ifUsefunction = true;
            iTween.ScaleTo(obj, new Vector3(1.05f, 1.05f, 1.05f), 0.2f);
            Debug.Log("this function is destroy");

            if (BlockMatrix.Instance.ifUsefunction && CountClick > 1)
            {
                CountClick = 0;
                BlockMatrix.Instance.ifUsefunction = false;
                iTween.ScaleTo(obj, new Vector3(1f, 1f, 1f), 0.2f);
                return;
            }
        }

        else
        {
            audio.clip = soundShop;
            audio.Play();
            PropsWindow.PropsUI.PropsUIClick();
            BlockMatrix.Instance.ifStop = false;
            ShowShop = false;
        }
    }

    private void PropsReturnFunction(GameObject obj)
    {
        if (ShowShop == false)
            return;

        // Use Return function
        if (UserData.Instance.ItemReturn > 0 && BlockMatrix.Instance.Destroyposition.Count > 0)
        {
            audio.clip = soundButton;
            audio.Play();
            // The count is lowered before the board calls; the PropertyChanged handler then
            // updates ReturnNum.
            UserData.Instance.ItemReturn -= 1;
            Debug.Log("this function is return");
            BlockMatrix.Instance.colReturnMove();
            BlockMatrix.Instance.ReturnMoving();
            BlockMatrix.Instance.Returnbarchange();
        }

        else if (UserData.Instance.ItemReturn <= 0)
        {
            audio.clip = soundShop;
            audio.Play();
            PropsWindow.PropsUI.PropsUIClick();
            BlockMatrix.Instance.ifStop = false;
            ShowShop = false;
        }
    }

    private void PropsRefreshFunction(GameObject obj)
    {
        if (ShowShop == false)
            return;

        // Use Refresh function
        if (UserData.Instance.ItemRefresh > 0)
        {
            audio.clip = soundRefresh;
            audio.Play();
            UserData.Instance.ItemRefresh -= 1;
            BlockMatrix.Instance.RefreshFunction();
        }

        else
        {
            audio.clip = soundShop;
            audio.Play();
            PropsWindow.PropsUI.PropsUIClick();
            BlockMatrix.Instance.ifStop = false;
            ShowShop = false;
        }
    }
    #endregion
    #region Lotus Leaf Animation
    //////////////////////////////////////////
    /// Lotus Leaf
    //////////////////////////////////////////
    public void ReturnLotusLeafAnimation()
    {
        // Four independent coroutines run the entrance in parallel, each one waiting for its own
        // PropsDelay.
        StartCoroutine(LotusLeafAnimation(PropsDestroy, RotationFrom, RotationTo));
        StartCoroutine(LotusLeafAnimation(PropsReturn, -RotationFrom, RotationTo));
        StartCoroutine(LotusLeafAnimation(PropsRefresh, RotationFrom, RotationTo));
        StartCoroutine(LotusLeafAnimation(GoldAnim, GoldRotationFrom, GoldRotationTo));
    }

    private IEnumerator LotusLeafAnimation(UISprite Props, Vector3 rotationFrom, Vector3 rotationTo)
    {
        // The parent object carries the PropsPosition data, and the child sprite is what swings.
        float delay = Props.transform.parent.GetComponent<PropsPosition>().PropsDelay;
        //PropsPosition animation
        TweenPosition CreatePosition = UITweener.Begin<TweenPosition>(Props.transform.parent.gameObject, 0.3f);
        CreatePosition.enabled = true;
        CreatePosition.from = Props.transform.parent.GetComponent<PropsPosition>().PropsFrom;
        CreatePosition.to = Props.transform.parent.GetComponent<PropsPosition>().PropsTo;
        CreatePosition.delay = delay;
        TweenRotation CreateRoundProps = UITweener.Begin<TweenRotation>(Props.transform.parent.gameObject, 0.3f);
        CreateRoundProps.enabled = true;
        CreateRoundProps.from = -rotationFrom;
        CreateRoundProps.to = rotationFrom;
        CreateRoundProps.delay = delay;
        // Both parent tweens last 0.3 s after the delay, so this wait resumes just as they finish.
        yield return new WaitForSeconds(delay + 0.3f);

        //Props Animation
        TweenRotation RoundProps = UITweener.Begin<TweenRotation>(Props.gameObject, 0.05f);

        //change  gameobject center
        if (Props.spriteName != GoldName)
        {
            // Changing the pivot moves where the sprite is drawn relative to its transform, so the
            // box collider centre is shifted by 45 units to keep the tap area over the visible
            // leaf.
            if (Props.spriteName == ReturnName)
            {
                Props.pivot = UIWidget.Pivot.BottomRight;
                Props.GetComponent<BoxCollider>().center = new Vector3(-45, 45, 0);
            }
            else
            {
                Props.pivot = UIWidget.Pivot.BottomLeft;
                Props.GetComponent<BoxCollider>().center = new Vector3(45, 45, 0);
            }
        }
        RoundProps.enabled = true;
        RoundProps.from = rotationTo;
        RoundProps.to = rotationFrom;
        RoundProps.delay = 0;
        CreateRoundProps = UITweener.Begin<TweenRotation>(Props.transform.parent.gameObject, 0.15f);
        CreateRoundProps.enabled = true;
        CreateRoundProps.from = rotationFrom;
        CreateRoundProps.to = -rotationFrom;
        CreateRoundProps.delay = 0;
        // From here the swing runs 0.05 + 0.075 + 0.025 + 0.05 + 0.2 s, so the whole coroutine
        // takes its delay plus 0.7 s.
        yield return new WaitForSeconds(0.05f);

        RoundProps = UITweener.Begin<TweenRotation>(Props.gameObject, 0.075f);
        RoundProps.enabled = true;
        RoundProps.from = rotationFrom;
        RoundProps.to = rotationTo;
        RoundProps.delay = 0;
        yield return new WaitForSeconds(0.075f);

        //change gameobject center
        if (Props.spriteName != GoldName)
        {
            if (Props.spriteName == ReturnName)
            {
                Props.pivot = UIWidget.Pivot.BottomLeft;
                Props.GetComponent<BoxCollider>().center = new Vector3(45, 45, 0);
            }
            else
            {
                Props.pivot = UIWidget.Pivot.BottomRight;
                Props.GetComponent<BoxCollider>().center = new Vector3(-45, 45, 0);
            }
        }
        RoundProps = UITweener.Begin<TweenRotation>(Props.gameObject, 0.075f);
        RoundProps.enabled = true;
        RoundProps.from = rotationTo;
        RoundProps.to = -rotationFrom;
        RoundProps.delay = 0;
        // This wait is shorter than the 0.075 s tween just started, so the parent's next rotation
        // overlaps it.
        yield return new WaitForSeconds(0.025f);
        CreateRoundProps = UITweener.Begin<TweenRotation>(Props.transform.parent.gameObject, 0.15f);
        CreateRoundProps.enabled = true;
        CreateRoundProps.from = -rotationFrom;
        CreateRoundProps.to = rotationTo;
        CreateRoundProps.delay = 0;
        yield return new WaitForSeconds(0.05f);
        RoundProps = UITweener.Begin<TweenRotation>(Props.gameObject, 0.2f);
        RoundProps.enabled = true;
        RoundProps.from = -rotationFrom;
        RoundProps.to = rotationTo;
        RoundProps.delay = 0;
        yield return new WaitForSeconds(0.2f);
    }

    public void ReturnBackAnimation()
    {
        foreach (GameObject Item in PropsItem)
        {
            // Reverses the entrance: each item slides from PropsTo back to PropsFrom over 0.5 s,
            // after its own PropsDelay.
            PropsReturnAnimation(Item);
        }
    }

    private void PropsReturnAnimation(GameObject Item)
    {
        //PropsPosition animation
        TweenPosition CreatePosition = UITweener.Begin<TweenPosition>(Item, 0.5f);
        CreatePosition.enabled = true;
        CreatePosition.from = Item.GetComponent<PropsPosition>().PropsTo;
        CreatePosition.to = Item.GetComponent<PropsPosition>().PropsFrom;
        CreatePosition.delay = Item.GetComponent<PropsPosition>().PropsDelay;
    }
    #endregion

    #region Props Bounce Animation
    //////////////////////////////////////////
    /// Props Bounce Animation
    //////////////////////////////////////////
    private Vector3 RotationFrom = new Vector3(0, 0, 3);
    /// <summary>
    /// These are shared fields: PropsBounceAnimation sets RotationFrom to (0,0,2), so any entrance
    /// played after the first bounce swings by 2 degrees instead of 3.
    /// </summary>
    private Vector3 RotationTo = new Vector3(0, 0, 0);

    /// <summary>
    /// Gold swings half as far as the items.
    /// </summary>
    private Vector3 GoldRotationFrom = new Vector3(0, 0, 1.5f);
    private Vector3 GoldRotationTo = new Vector3(0, 0, 0);

    private void PropsBounce()
    {
        // Staggers the three bounces 0.6 s apart; each bounce runs six 0.1 s steps, about 0.6 s,
        // so they follow one another with little overlap.
        StartCoroutine(PropsBounceAnimation(0, PropsDestroy));
        StartCoroutine(PropsBounceAnimation(0.6f, PropsReturn));
        StartCoroutine(PropsBounceAnimation(1.2f, PropsRefresh));
    }

    private IEnumerator PropsBounceAnimation(float delay, UISprite BounceProps)
    {
        yield return new WaitForSeconds(delay);

        RotationFrom = new Vector3(0, 0, 2);
        RotationTo = new Vector3(0, 0, 0);
        Vector3 ScaleFrom = new Vector3(1, 1, 1);
        Vector3 ScaleTo = new Vector3(1.02f, 0.97f, 1f);
        // Read before any tween so the hop below comes back to the resting spot.
        Vector3 Position = BounceProps.transform.localPosition;

        //go ahead
        TweenRotation CreateRound = UITweener.Begin<TweenRotation>(BounceProps.transform.parent.gameObject, 0.1f);
        CreateRound.enabled = true;
        CreateRound.from = RotationTo;
        CreateRound.to = -RotationFrom;
        TweenScale ScaleProps = UITweener.Begin<TweenScale>(BounceProps.gameObject, 0.1f);
        ScaleProps.enabled = true;
        ScaleProps.from = ScaleFrom;
        ScaleProps.to = ScaleTo;
        yield return new WaitForSeconds(0.1f);

        //return
        CreateRound = UITweener.Begin<TweenRotation>(BounceProps.transform.parent.gameObject, 0.1f);
        CreateRound.enabled = true;
        CreateRound.from = -RotationFrom;
        CreateRound.to = RotationTo;
        ScaleProps = UITweener.Begin<TweenScale>(BounceProps.gameObject, 0.1f);
        ScaleProps.enabled = true;
        ScaleProps.from = ScaleTo;
        ScaleProps.to = ScaleFrom;
        yield return new WaitForSeconds(0.1f);

        //position jump
        TweenPosition PositionProps = UITweener.Begin<TweenPosition>(BounceProps.gameObject, 0.1f);
        PositionProps.enabled = true;
        PositionProps.from = Position;
        PositionProps.to = Position + new Vector3(0, 8, 0);
        TweenRotation RoundProps = UITweener.Begin<TweenRotation>(BounceProps.gameObject, 0.1f);
        RoundProps.enabled = true;
        RoundProps.from = RotationTo;
        RoundProps.to = RotationFrom;
        yield return new WaitForSeconds(0.1f);

        //position jump
        PositionProps = UITweener.Begin<TweenPosition>(BounceProps.gameObject, 0.1f);
        PositionProps.enabled = true;
        PositionProps.from = Position + new Vector3(0, 8, 0);
        PositionProps.to = Position;
        RoundProps = UITweener.Begin<TweenRotation>(BounceProps.gameObject, 0.1f);
        RoundProps.enabled = true;
        RoundProps.from = RotationFrom;
        RoundProps.to = RotationTo;
        yield return new WaitForSeconds(0.1f);

        //go ahead
        CreateRound = UITweener.Begin<TweenRotation>(BounceProps.transform.parent.gameObject, 0.1f);
        CreateRound.enabled = true;
        CreateRound.from = RotationTo;
        CreateRound.to = -RotationFrom;
        ScaleProps = UITweener.Begin<TweenScale>(BounceProps.gameObject, 0.1f);
        ScaleProps.enabled = true;
        ScaleProps.from = ScaleFrom;
        ScaleProps.to = ScaleTo;
        yield return new WaitForSeconds(0.1f);

        //return
        CreateRound = UITweener.Begin<TweenRotation>(BounceProps.transform.parent.gameObject, 0.1f);
        CreateRound.enabled = true;
        CreateRound.from = -RotationFrom;
        CreateRound.to = RotationTo;
        ScaleProps = UITweener.Begin<TweenScale>(BounceProps.gameObject, 0.1f);
        ScaleProps.enabled = true;
        ScaleProps.from = ScaleTo;
        ScaleProps.to = ScaleFrom;
        yield return new WaitForSeconds(0.1f);
    }
    #endregion

}
