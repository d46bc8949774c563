/*
 * Runs a 9×9 tap-to-clear tile board. The first tap on a tile flood-fills and highlights its group
 * of same-tagged neighbours. A second tap on the same group removes it, scores the group size
 * squared times five, drops the remaining tiles toward row 0 and slides empty columns left. Each
 * removal records what it changed (removed positions and tags, fall distances, column shifts, the
 * earlier score) so that colReturnMove, ReturnMoving, Returnbarchange and DelayAppear can reverse
 * it. After every tap DisappearAll rescans the board, and when no group of two or more remains,
 * FlashAnim and delayDestroy clear the leftovers and pay a bonus; the selection state
 * (locationObj, blueObj, ifDestroy, NumObj) is shared by all these paths, so each resets it when
 * done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BlockMatrix : MonoBehaviour
{

    /// <summary>
    /// recodeNum, recodeRefreshtag and recodeFruitposition are scratch lists for the shuffle in
    /// PropRefreshFunctionSave and are emptied when it finishes.
    /// </summary>
    private readonly List<int> recodeNum = new List<int>();
    private readonly bool[,] Recodestate = new bool[9, 9];
    private readonly List<string> recodeRefreshtag = new List<string>();
    private readonly List<Vector2> recodeFruitposition = new List<Vector2>();
    /// <summary>
    /// Static flag set by delayTime 0.3 s after a group is removed; nothing in this class clears
    /// it.
    /// </summary>
    public static bool ifshock;
    public UISprite scoreProgress;
    /// <summary>
    /// The board, indexed [row, column]; row 0 is drawn lowest because local y grows with the row
    /// index, and a null cell is empty.
    /// </summary>
    private readonly BlockItem[,] items = new BlockItem[9, 9];
    /// <summary>
    /// Tiles of the current selection, filled in the same order as their positions in locationObj.
    /// </summary>
    private readonly List<BlockItem> blueObj = new List<BlockItem>();
    /// <summary>
    /// Per-cell mask of the current selection; ChoiceAppear and Propfunction also use it as their
    /// visited set, so it must be replaced with a fresh array before each new flood fill.
    /// </summary>
    private bool[,] ifDestroy;
    /// <summary>
    /// recodeStep, Recodeneedback and RecodeneedbackRow are parallel lists filled by FallDown: fall
    /// distance, column and landing row of each moved tile. ReturnMoving walks them backwards to
    /// lift tiles back up.
    /// </summary>
    private readonly List<int> recodeStep = new List<int>();
    private readonly List<int> Recodeneedback = new List<int>();
    private readonly List<int> RecodeneedbackRow = new List<int>();
    /// <summary>
    /// Parallel to recodeRightcol: how many columns each column was shifted left by LeftMove.
    /// </summary>
    private readonly List<int> recodeLeftstep = new List<int>();
    private readonly List<int> recodeRightcol = new List<int>();
    /// <summary>
    /// Destroyposition and Destroygameoject are parallel: the (row, column) and tag of each tile in
    /// the last removed group, read by DelayAppear to recreate them.
    /// </summary>
    public List<Vector2> Destroyposition = new List<Vector2>();
    private readonly List<string> Destroygameoject = new List<string>();
    /// <summary>
    /// locationObj holds (row, column) of the current selection; previousLocationObj holds the
    /// selection of the previous tap, which JudgmentFruit compares to detect a confirming second
    /// tap.
    /// </summary>
    private readonly List<Vector2> locationObj = new List<Vector2>();
    private readonly List<Vector2> previousLocationObj = new List<Vector2>();
    /// <summary>
    /// Cells filled by the preset shapes of rangeposition, so overlapping shapes are rejected and
    /// Copyfruits skips them; Copyfruits replaces it with an empty mask afterwards.
    /// </summary>
    private bool[,] isdefault;
    /// <summary>
    /// Bar fill after the last scoring group before rounding or clamping; Returnbarchange subtracts
    /// that group's share from it to get back the earlier fill.
    /// </summary>
    private float lengthBar;
    /// <summary>
    /// NumObj is the size of the current selection; recodeNumObj keeps the size of the last scored
    /// group for Returnbarchange.
    /// </summary>
    private int NumObj,
        recodeNumObj;
    /// <summary>
    /// Running score; barScale below is the progress bar fill, kept between 0 and 1.
    /// </summary>
    public int ScoreObj;
    public float barScale;
    /// <summary>
    /// Points that fill the whole bar: 1000 on level 1 and 2000 otherwise, set in Controlbar and
    /// Returnbarchange.
    /// </summary>
    private float addScore;
    /// <summary>
    /// Score before the last scoring group, restored by Returnbarchange.
    /// </summary>
    private int recodeScore;
    /// <summary>
    /// Taps since the selection sequence was last reset; JudgmentFruit only compares selections
    /// from the second tap on.
    /// </summary>
    private int Clickfruitnum;
    /// <summary>
    /// During DisappearAll, destroyNum counts tiles whose group is a single tile and remainStar
    /// counts all tiles.
    /// </summary>
    private int destroyNum;
    private int remainStar;
    /// <summary>
    /// Column found empty by LeftMove's second pass; ifOpen flags that the columns to its right
    /// must shift into it.
    /// </summary>
    private int emptyColumn;
    public bool ifAddLevel = true,
        ifGuide = true;
    public bool isdes;
    /// <summary>
    /// ifChange records that previousLocationObj already holds the first tap's selection, so later
    /// taps of the same sequence do not append it again.
    /// </summary>
    private bool ifChange,
        ifOpen;
    public bool isControlbar = true;
    /// <summary>
    /// Set once the end bonus reaches zero in delayDestroy, which removes the 0.2 s pause between
    /// the remaining tile pops.
    /// </summary>
    public bool ifDelay;
    /// <summary>
    /// ifStop enables taps (set in Start, cleared when the end bonus finishes); ifControl enables
    /// the Escape key; ifUsefunction switches taps to the 3×3 prop selection; isonce lets the win
    /// sequence start only once.
    /// </summary>
    public bool ifStop,
        ifControl,
        ifUsefunction,
        isonce = true;

    //Bgm
    public AudioClip soundCheer;
    public AudioClip soundClick;
    public AudioClip soundWin;

    //Button
    public AudioClip soundButton;

    public AudioClip soundExplosion;
    public GameObject ExtraSounds,
        CheerSounds;
    private bool ifsound;
    private bool iscross,
        isL,
        isvertical,
        islevel;
    public GameObject PropsCullMask;
    public UI2DSprite ShowAddScore;
    public UILabel EndAddScore;
    public static bool ifGoldWindow;
    public UILabel[] LabelPrompts;
    /// <summary>
    /// Blocks taps from GetScore until FruitsLabel has finished showing the score of the removed
    /// group.
    /// </summary>
    private bool ClickStop;
    /// <summary>
    /// ifcolor and curAlpha drive the fade of ShowFruitsScore in Update.
    /// </summary>
    private bool ifcolor;
    public UILabel ShowFruitsScore;
    public int RecodeCount;
    private List<GameObject> SelectedFruits;
    public bool PropsDestroyOnce;
    public List<GameObject> CopyObj = new List<GameObject>();
    private UI2DSprite BeadsBlack;
    public int ShowTextWidth;
    private Vector3 TopLeft;
    private float beadswidth;
    private float beadsheight;
    public Object effectBlockBalloon,
        effectParticleCool,
        effectParticleGood,
        effectParticleExcellent,
        effectParticleFantastic,
        effectBallLight,
        effectPaoPao,
        effectDestroy;
    private float curAlpha = 1f;
    /// <summary>
    /// Extra wait added in delayDestroy when the bonus fills the bar, so the win sequence starts
    /// before the bonus display hides.
    /// </summary>
    private float delayTimeScore;

    public static BlockMatrix Instance { get; private set; }

    /// <summary>
    /// Cell size and origin use integer arithmetic before conversion to float: a 900-wide board
    /// gives beadswidth (900 - 10) / 9 = 98, truncated, and TopLeft.x = -(900 - 20) / 2 = -440, so
    /// column 0 is centred at 49 - 440 = -391. Every tile placement and tween reads these values,
    /// so this must run before the board is built in Start.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        BeadsBlack = transform.GetComponent<UI2DSprite>();
        ShowTextWidth = (BeadsBlack.width * 2) / 3;
        ifDestroy = new bool[items.GetLength(0), items.GetLength(1)];
        isdefault = new bool[items.GetLength(0), items.GetLength(1)];
        TopLeft = new Vector3((-(BeadsBlack.width - 20) / 2), (-(BeadsBlack.height - 20) / 2));
        beadswidth = (BeadsBlack.width - 10) / items.GetLength(1);
        beadsheight = (BeadsBlack.height - 10) / items.GetLength(0);
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    private void Start()
    {
        // Builds the board first; only then does ifStop allow taps.
        CopyObject();
        ifStop = true;
    }

    // Update is called once per frame
    private void Update()
    {
        // Escape closes the topmost window first: the gold shop, then the props window, and
        // otherwise it toggles the pause window; both ifControl and ifGuide must be set.
        if (Input.GetKeyDown(KeyCode.Escape) && ifControl && ifGuide)
        {
            audio.clip = soundButton;
            audio.Play();
            if (ifGoldWindow)
            {
                ShopWindow.ShopUI.ShopButtonExit(gameObject);
                ifGoldWindow = false;
                return;
            }
            if (PropsWindow.PropsUI.ifProps)
            {
                PropsWindow.PropsUI.PropsButtonExit(gameObject);
                return;
            }
            if (BattleScene.FindStopWindow.activeSelf)
            {
                StopWindow.stopFunction.CancleStop(gameObject);
            }
            else
            {
                BattleScene.FindStopWindow.SetActive(true);

                StopWindow.stopFunction.ShowStopWindow(gameObject);
            }
        }

        //闪烁文字
        if (ifcolor)
        {
            // Alpha falls by 4 per second, so the score label fades out in about 0.25 s; ifcolor
            // clears on the frame after alpha drops below zero.
            if (curAlpha < 0)
            {
                ifcolor = false;
            }
            curAlpha += Time.deltaTime * -4;
            ShowFruitsScore.color = new Color(1, 1, 1, curAlpha);
        }
    }

    /// <summary>
    /// Two taps on the same group remove it. On the first tap Clickfruitnum becomes 1, the group is
    /// flood-filled, copied into previousLocationObj and highlighted, and then the else branch
    /// drops the selection and DisappearAll rescans. On the second tap the group is rebuilt from
    /// the tapped tile, and if it matches, JudgmentFruit sets isdes and the removal branch runs. A
    /// tap on a different group becomes a new first tap.
    /// </summary>
    public void ClickPosition(int line, int column)
    {
        // No taps while the board is inactive or while the previous removal is still animating.
        if (!ifStop || ClickStop) return;
        audio.clip = soundClick;
        audio.Play();

        const int countNum = 0;
        Clickfruitnum++;

        if (ifUsefunction)
        {
            Propfunction(line, column);
        }
        else
            ChoiceAppear(line, column);

        // Only the first tap of a sequence copies its selection here; on a mismatch JudgmentFruit
        // copies the new selection itself.
        if (!ifChange)
        {
            ChangeArray();
            ifChange = true;
        }

        // countNum starts the match tally at zero.
        JudgmentFruit(Clickfruitnum, countNum);
        ChangeState();
        ChangeBlockState();
        ScoreShowText();

        // The tapped cell is marked after the flood fill from it, so isdes decides whether the tap
        // removes the group.
        if (ifDestroy[line, column] && isdes)
        {
            if (!UserData.Instance.IsGuide("GuideItemDestroy") && !ifGuide) GuideProps.Item.ExitGuideProps(0);

            if (NumObj > 1)
                for (int i = 0; i < LabelPrompts.Length; i++) LabelColorChange(LabelPrompts[i], 1, 0);

            // ClearData runs before RecodeReturnData, so only the latest removal can be reversed.
            ClearData();
            RecodeReturnData();
            GetScore(line, column);
            StartCoroutine(BlockDestroyAnimation(line, column));
        }
        else
        {
            // The selection is discarded after highlighting, but the "click-" sprites stay because
            // only ChangeBlockState changes them, and previousLocationObj still holds the group
            // for the next tap.
            NumObj = 0;
            blueObj.Clear();
            locationObj.Clear();
            ifDestroy = new bool[items.GetLength(0), items.GetLength(1)];
            DisappearAll();
        }
    }

    /// <summary>
    /// Counts how many previous positions appear in the new selection. Example: previous
    /// {(0,0),(0,1)} and new {(0,1),(0,0)} have equal sizes and the count reaches 2, so isdes is
    /// set and the sequence resets to zero taps. Any mismatch in size or content makes the new
    /// selection the first tap of a fresh sequence (Clickfruitnum = 1).
    /// </summary>
    private void JudgmentFruit(int num, int countNum)
    {
        if (num <= 1) return;

        //判断多次数组是否相同
        if (locationObj.Count == previousLocationObj.Count)
        {
            for (int i = 0; i < previousLocationObj.Count; i++)
                for (int j = 0; j < locationObj.Count; j++)
                    if (previousLocationObj[i] == locationObj[j])
                    {
                        countNum++;
                        break;
                    }

            if (countNum == locationObj.Count)
            {
                isdes = true;
                previousLocationObj.Clear();
                ifChange = false;
                Clickfruitnum = 0;
            }
            else
            {
                previousLocationObj.Clear();
                ChangeArray();
                Clickfruitnum = 1;
            }
        }
        else
        {
            previousLocationObj.Clear();
            ChangeArray();
            Clickfruitnum = 1;
        }
    }

    //标记选中的Fruits
    private void ChoiceAppear(int m, int n)
    {
        // Flood fill of 4-connected tiles with the same tag, in mutual recursion with JumgeAppear.
        // The mask is set before the null check, so an empty tapped cell is marked but adds
        // nothing; recursion depth is bounded by the 81 cells.
        if (ifDestroy[m, n]) return;

        ifDestroy[m, n] = true;
        if (items[m, n] != null)
        {
            locationObj.Add(new Vector2(m, n));
            blueObj.Add(items[m, n]);
            NumObj++;
            JumgeAppear(m, n);
        }
    }

    //判断相同的Fruits
    private void JumgeAppear(int m, int n)
    {
        // Checks the four orthogonal neighbours inside the grid and recurses into those whose tag
        // equals this tile's tag.
        if (m - 1 >= 0 && items[m - 1, n] != null)
            if (items[m - 1, n].transform.tag == items[m, n].transform.tag)
                ChoiceAppear(m - 1, n);
        if (m + 1 < items.GetLength(0) && items[m + 1, n] != null)
            if (items[m + 1, n].transform.tag == items[m, n].transform.tag)
                ChoiceAppear(m + 1, n);
        if (n - 1 >= 0 && items[m, n - 1] != null)
            if (items[m, n - 1].transform.tag == items[m, n].transform.tag)
                ChoiceAppear(m, n - 1);
        if (n + 1 < items.GetLength(1) && items[m, n + 1] != null)
            if (items[m, n + 1].transform.tag == items[m, n].transform.tag)
                ChoiceAppear(m, n + 1);
    }

    // item消除功能函数
    private void Propfunction(int m, int n)
    {
        // Prop selection: marks the tapped tile and every occupied cell of the 3×3 square around
        // it, clipped at the edges, whatever their tags. A corner tap selects at most 4 tiles. The
        // centre is skipped inside the loop because it is already marked, so it is counted once.
        if (ifDestroy[m, n]) return;

        ifDestroy[m, n] = true;
        if (items[m, n] != null)
        {
            locationObj.Add(new Vector2(m, n));
            blueObj.Add(items[m, n]);
            NumObj++;
            for (int i = m - 1; i < m + 2; i++)
            {
                if (i < 0 || i > items.GetLength(0) - 1) continue;
                for (int j = n - 1; j < n + 2; j++)
                {
                    if (j < 0 || j > items.GetLength(1) - 1) continue;
                    if (ifDestroy[i, j]) continue;
                    ifDestroy[i, j] = true;
                    if (items[i, j] != null)
                    {
                        locationObj.Add(new Vector2(i, j));
                        blueObj.Add(items[i, j]);
                        NumObj++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the shuffle coroutine below.
    /// </summary>
    public void RefreshFunction()
    {
        StartCoroutine(PropRefreshFunctionSave());
    }

    /// <summary>
    /// Shuffles tags over the occupied cells. Positions are stored as (column, row), recodeNum
    /// becomes a random permutation of their indices by rejection sampling, and the i-th recorded
    /// tag is rebuilt at position recodeNum[i]. Example: tags A, B, C at P0, P1, P2 with
    /// permutation [2, 0, 1] put A at P2, B at P0 and C at P1. With one prefab per tag, the number
    /// of tiles of each tag does not change.
    /// </summary>
    private IEnumerator PropRefreshFunctionSave()
    {
        //二级道具刷新函数
        for (int m = 0; m < items.GetLength(0); m++)
            for (int n = 0; n < items.GetLength(1); n++)
            {
                if (items[m, n] == null) continue;
                Recodestate[m, n] = true;
                recodeRefreshtag.Add(items[m, n].transform.tag);
                recodeFruitposition.Add(new Vector2(n, m));
            }

        while (recodeNum.Count < recodeRefreshtag.Count)
        {
            int index = Random.Range(0, recodeRefreshtag.Count);
            if (!recodeNum.Contains(index))
                recodeNum.Add(index);
        }

        // Waits briefly after the permutation is built, before any tile is replaced.
        yield return new WaitForSeconds(0.001f);
        int column = 0, row = 0;
        for (int i = 0; i < recodeNum.Count; i++)
        {
            row = (int)recodeFruitposition[recodeNum[i]].y;
            column = (int)recodeFruitposition[recodeNum[i]].x;
            BlockAlphaChange(items[row, column]);
            iTween.ScaleTo(items[row, column].gameObject, new Vector3(1f, 0.3f, 1f), 1.5f);
            Destroy(items[row, column].gameObject);
            for (int j = 0; j < CopyObj.Count; j++)
                if (recodeRefreshtag[i] == CopyObj[j].transform.tag)
                {
                    items[row, column] =
                        (Instantiate(CopyObj[j].gameObject) as GameObject).GetComponent<BlockItem>();
                    BeadsState(row, column);
                    // The new tile starts squashed to 0.3 height and grows back to full size over
                    // 1.5 s while its white overlay fades.
                    items[row, column].transform.localScale = new Vector3(1f, 0.3f, 1f);
                    BlockAlphaChange(items[row, column]);
                    iTween.ScaleTo(items[row, column].gameObject, new Vector3(1f, 1f, 1f), 1.5f);
                }
        }

        // Emptying the scratch lists matters: the permutation loop runs until recodeNum is as long
        // as recodeRefreshtag, so leftovers would corrupt the next shuffle.
        recodeNum.Clear();
        recodeFruitposition.Clear();
        recodeRefreshtag.Clear();
    }

    /// <summary>
    /// Shows the tile's white background overlay and fades it from alpha 1 to 0 over 1.2 s.
    /// </summary>
    private void BlockAlphaChange(BlockItem block)
    {
        block.EffectWhiteBackground.gameObject.SetActive(true);
        var alp = UITweener.Begin<TweenAlpha>(block.EffectWhiteBackground.gameObject, 1.2f);
        alp.enabled = true;
        alp.from = 1f;
        alp.to = 0f;
        alp.delay = 0f;
    }

    //记录集数组
    private void ChangeArray()
    {
        // Appends without clearing; the callers clear previousLocationObj first, or call this when
        // it is already empty.
        for (int i = 0; i < locationObj.Count; i++) previousLocationObj.Add(locationObj[i]);
    }

    /// <summary>
    /// Both lists are filled in the order of the parallel selection lists, so index j pairs a
    /// removed position with its tag.
    /// </summary>
    private void RecodeReturnData()
    {
        //记录选中的Fruits位置
        for (int i = 0; i < locationObj.Count; i++) Destroyposition.Add(locationObj[i]);

        //记录销毁fruits的Tag
        for (int i = 0; i < blueObj.Count; i++) Destroygameoject.Add(blueObj[i].transform.tag);
    }

    /// <summary>
    /// Reverses LeftMove: the column now at recodeRightcol[i] moves right by recodeLeftstep[i].
    /// Entries run last to first, so the rightmost destination moves first and no column lands on
    /// one not yet moved back. Example: columns 2 and 3 shifted left by 1 were recorded as (1, 1)
    /// and (2, 1); the reversal moves column 2 to 3, then 1 to 2. The first loop only starts tweens
    /// and the second moves the references and BeadsPosition.
    /// </summary>
    public void colReturnMove()
    {
        int row = 0;
        int activecol = 0;
        for (int i = recodeRightcol.Count - 1; i >= 0; i--)
        {
            row = 0;
            activecol = recodeRightcol[i];
            for (; row < items.GetLength(0); row++)
                //判断元素是否为空
                if (items[row, activecol] != null)
                    iTween.MoveTo(items[row, activecol].gameObject, iTween.Hash("x", (activecol + recodeLeftstep[i]) * beadswidth + beadswidth / 2 + TopLeft.x,
                        "y", row * beadsheight + beadsheight / 2 + TopLeft.y, "time", 0.3f,
                        "easetype", "easeOutExpo", "islocal", true));
        }

        for (int i = recodeRightcol.Count - 1; i >= 0; i--)
        {
            row = 0;
            activecol = recodeRightcol[i];
            for (; row < items.GetLength(0); row++)
                if (items[row, activecol] != null)
                {
                    items[row, activecol + recodeLeftstep[i]] = items[row, activecol];
                    items[row, activecol].BeadsPosition = new Vector2(row, activecol + recodeLeftstep[i]);
                    items[row, activecol] = null;
                }
        }
    }

    /// <summary>
    /// Reverses FallDown: each recorded tile at (landing row, column) goes back up by its step.
    /// Records within a column rise in row order, so walking backwards lifts the highest tile
    /// first; tiles that fell from rows 2 and 3 into 1 and 2 go back 2→3, then 1→2. The recorded
    /// columns are the columns before LeftMove, so they must already have been restored by
    /// colReturnMove.
    /// </summary>
    public void ReturnMoving()
    {
        int row = 0;
        int column = 0;
        for (int i = recodeStep.Count - 1; i >= 0; i--)
        {
            row = RecodeneedbackRow[i];
            column = Recodeneedback[i];
            iTween.MoveTo(items[row, column].gameObject, iTween.Hash("x", column * beadswidth + beadswidth / 2 + TopLeft.x,
                "y", (row + recodeStep[i]) * beadsheight + beadsheight / 2 + TopLeft.y, "time", 0.3f,
                "easetype", "easeOutExpo", "islocal", true));
        }

        for (int i = recodeStep.Count - 1; i >= 0; i--)
        {
            row = RecodeneedbackRow[i];
            column = Recodeneedback[i];
            items[row + recodeStep[i], column] = items[row, column];
            items[row, column].BeadsPosition = new Vector2(row + recodeStep[i], column);
            items[row, column] = null;
        }

        // Recreates the removed tiles in the cells vacated by the lift, after a 0.25 s wait.
        StartCoroutine(DelayAppear());
    }

    /// <summary>
    /// Restores score and bar after a reversal. The bar target lengthBar - n*n*5/addScore is the
    /// fill before the last group: with barScale 0.2 and a 4-tile group on level 2, Controlbar set
    /// lengthBar to 0.2 + 80/2000 = 0.24, and this returns the bar to 0.2. The bar only moves back
    /// if the earlier score was below NeedScore and barScale is positive; the last line rounds
    /// barScale to four decimals through a string round trip.
    /// </summary>
    public void Returnbarchange()
    {
        if (recodeScore < GameManager.Instance.NeedScore && barScale > 0)
        {
            if (barScale == 1) Debug.Log("light is disappear");

            if (GameManager.Instance.LevelObj == 1) addScore = 1000;
            else addScore = 2000;
            iTween.ValueTo(gameObject,
                iTween.Hash("from", barScale, "to", lengthBar - recodeNumObj * (recodeNumObj * 5) / addScore,
                    "time", 0.8f, "onUpdate", "Progressbar"));
            barScale = lengthBar - recodeNumObj * (recodeNumObj * 5) / addScore;
        }

        iTween.ValueTo(gameObject,
            iTween.Hash("from", ScoreObj, "to", recodeScore, "time", 0.8f, "onUpdate", "showScore"));
        ScoreObj = recodeScore;
        barScale = float.Parse(barScale.ToString("#0.0000"));
    }

    /// <summary>
    /// Rebuilds each removed tile from the CopyObj prefab whose tag equals its recorded tag, at its
    /// recorded (row, column), fades its highlight, then clears all records so the same removal
    /// cannot be reversed twice.
    /// </summary>
    private IEnumerator DelayAppear()
    {
        yield return new WaitForSeconds(0.25f);
        for (int j = 0; j < Destroyposition.Count; j++)
        {
            for (int i = 0; i < CopyObj.Count; i++)
                if (Destroygameoject[j].CompareTo(CopyObj[i].transform.tag) == 0)
                {
                    items[Mathf.FloorToInt(Destroyposition[j].x), Mathf.FloorToInt(Destroyposition[j].y)] =
                        (Instantiate(CopyObj[i].gameObject) as GameObject).GetComponent<BlockItem>();
                    BeadsState(Mathf.FloorToInt(Destroyposition[j].x), Mathf.FloorToInt(Destroyposition[j].y));
                    iTween.ColorTo(
                        items[(int)Destroyposition[j].x, (int)Destroyposition[j].y].EffectHighlight.gameObject,
                        new Color(0, 0, 0, 0), 0.8f);
                }
        }

        ClearData();
    }

    /// <summary>
    /// Empties every record used to reverse a removal; runs before recording a new removal and
    /// after a reversal or the end bonus.
    /// </summary>
    private void ClearData()
    {
        Destroyposition.Clear();
        Destroygameoject.Clear();
        recodeStep.Clear();
        Recodeneedback.Clear();
        RecodeneedbackRow.Clear();
        recodeLeftstep.Clear();
        recodeRightcol.Clear();
    }

    /// <summary>
    /// A group of n scores n*n*5, so 2 tiles give 20 and 10 give 500. ClickStop is set even for a
    /// single tile, and FruitsLabel releases it in both cases; recodeScore keeps the score before
    /// the gain.
    /// </summary>
    private void GetScore(int m, int n)
    {
        ClickStop = true;
        recodeNumObj = NumObj;
        if (NumObj > 1)
        {
            iTween.ValueTo(gameObject,
                iTween.Hash("from", ScoreObj, "to", ScoreObj + NumObj * (NumObj * 5), "time", 0.8f, "onUpdate",
                    "showScore"));
            // Controlbar reads NumObj and the current barScale, so it runs before ScoreObj
            // changes.
            if (isControlbar) Controlbar();
            recodeScore = ScoreObj;
            ScoreObj += NumObj * (NumObj * 5);
        }
    }

    /// <summary>
    /// Plays and commits the removal of a group of two or more: white pop on the selected tiles,
    /// "end-" sprites, a balloon effect and a staggered score ball per tile, then the grid cells
    /// are emptied. The tapped tile's position is read first because that tile is destroyed below
    /// and the score label starts there.
    /// </summary>
    private IEnumerator BlockDestroyAnimation(int m, int n)
    {
        int rolescore = 0;
        int fruitscount = 0;
        Vector3 rolelocalposition = items[m, n].transform.localPosition;
        if (NumObj > 1)
        {
            rolescore = NumObj * (NumObj * 5);
            for (int i = 0; i < blueObj.Count; i++)
            {
                GameObject whitebackground = blueObj[i].EffectWhiteBackground.gameObject;
                whitebackground.SetActive(true);
                whitebackground.GetComponent<UISprite>().color = new Color(1, 1, 1, 0.5f);
                iTween.ScaleTo(blueObj[i].transform.gameObject, new Vector3(1.2f, 1.2f, 1f), 0.04f);
            }

            for (int p = 0; p < items.GetLength(0); p++)
                for (int q = 0; q < items.GetLength(1); q++)
                {
                    // Empty cells are skipped; a row can have holes where columns differ in height.
                    if (items[p, q] == null)
                        continue;

                    if (ifDestroy[p, q])
                        items[p, q].Sprite.spriteName = "end-" + items[p, q].transform.gameObject.tag;
                    else
                        items[p, q].Sprite.spriteName = items[p, q].transform.gameObject.tag;
                }

            // The short wait lets the pop and "end-" sprites show before the tiles are destroyed.
            yield return new WaitForSeconds(0.01f);
            for (int i = 0; i < blueObj.Count; i++)
            {
                // fruitscount is 1 for the first tile, so score balls follow at 0.08 s steps, in
                // time with the explosions of delaysounds.
                fruitscount++;
                var BlockEffect = (GameObject)Instantiate(effectBlockBalloon);
                BlockEffect.transform.parent = transform;
                BlockEffect.transform.localScale = new Vector3(1f, 1f, 1f);
                BlockEffect.transform.localPosition = blueObj[i].transform.localPosition;
                StartCoroutine(DelayScoreMoving(fruitscount, blueObj[i].transform.localPosition,
                    blueObj[i].transform.tag));
                Destroy(BlockEffect, 0.6f);
                Destroy(blueObj[i].gameObject);
            }

            StartCoroutine(delayTime());

            // FallDown and LeftMove treat these emptied cells as holes.
            for (int i = 0; i < locationObj.Count; i++)
                items[(int)locationObj[i].x, (int)locationObj[i].y] = null;
        }

        // Cheer level by group size: 5–6 Cool, 7–9 Good, 10–14 Excellent, 15 or more Fantastic;
        // smaller groups get none.
        if (NumObj >= 5 && NumObj <= 6)
            CheerPrompt("StarParticleCool(Clone)", soundCheer, effectParticleCool, "Cool");
        else if (NumObj >= 7 && NumObj <= 9)
            CheerPrompt("StarParticleGood(Clone)", soundCheer, effectParticleGood, "Good");
        else if (NumObj >= 10 && NumObj <= 14)
            CheerPrompt("StarParticleExcellent(Clone)", soundCheer, effectParticleExcellent, "Excellent");
        else if (NumObj >= 15)
            CheerPrompt("StarParticleFantastic(Clone)", soundCheer, effectParticleFantastic, "Fantastic");

        StartCoroutine(delaysounds(NumObj));
        // FruitsLabel tests NumObj before its first yield, so it still sees the group size; NumObj
        // is reset only on the next line.
        StartCoroutine(FruitsLabel(rolelocalposition, rolescore));
        NumObj = 0;
        PreformAfterDestroy();
    }

    /// <summary>
    /// Compacts the board with rows before columns, which is the order the reversal records assume.
    /// It then settles the prop state and resets the selection before DisappearAll looks for
    /// remaining moves. The while loop runs at most once: a one-time prop (PropsDestroyOnce) is
    /// cleared without spending an item, and otherwise ItemDestroy is decremented.
    /// </summary>
    private void PreformAfterDestroy()
    {
        FallDown();
        LeftMove();

        //消除完之后，使用过道具的话把道具状态改变一下
        while (ifUsefunction)
        {
            if (PropsDestroyOnce)
            {
                PropsDestroyOnce = false;
                ifUsefunction = false;
                BottomBar.CountClick = 0;
                break;
            }

            ifUsefunction = false;
            UserData.Instance.ItemDestroy--;
            BottomBar.CountClick = 0;
        }

        Clickfruitnum = 0;
        isdes = false;
        blueObj.Clear();
        locationObj.Clear();
        ifDestroy = new bool[items.GetLength(0), items.GetLength(1)];
        DisappearAll();
    }

    /// <summary>
    /// A live prompt of the same type, found by its clone name, is removed first so prompts do not
    /// stack. The new prompt's child named after the animation plays it, and the instance is
    /// destroyed after 3 s.
    /// </summary>
    private void CheerPrompt(string windowname, AudioClip sound, Object effectPrefab, string animation)
    {
        if (GameObject.Find(windowname)) Destroy(GameObject.Find(windowname).gameObject);
        CheerSounds.audio.clip = sound;
        CheerSounds.audio.Play();
        var effect = (GameObject)Instantiate(effectPrefab);
        effect.transform.Find(animation).animation.Play(animation);
        Destroy(effect, 3f);
    }

    /// <summary>
    /// Plays one explosion per removed tile at 0.08 s intervals.
    /// </summary>
    private IEnumerator delaysounds(int count)
    {
        for (int i = 0; i < count; i++)
        {
            audio.clip = soundExplosion;
            audio.Play();
            yield return new WaitForSeconds(0.08f);
        }
    }

    /// <summary>
    /// 0.3 s after a removal, sets ifshock and shows a light effect at a fixed world position for
    /// 0.8 s.
    /// </summary>
    private IEnumerator delayTime()
    {
        yield return new WaitForSeconds(0.3f);
        ifshock = true;
        var paopaotexiao = (GameObject)Instantiate(effectBallLight, new Vector3(-8.615f, 0.85f, 1f),
            Quaternion.identity);
        Destroy(paopaotexiao, 0.8f);
    }

    /// <summary>
    /// The tile numbered count waits 0.08 × count (the third tile waits 0.24 s). It then spawns a
    /// ball using the tile's tag as sprite name and tweens it toward local (0, 590) over 0.6 s,
    /// destroying it after 0.3 s.
    /// </summary>
    private IEnumerator DelayScoreMoving(int count, Vector3 position, string spriteName)
    {
        float time = 0.08f * count;

        yield return new WaitForSeconds(time);
        var scoreBall = (GameObject)Instantiate(effectPaoPao);
        scoreBall.transform.parent = transform;
        scoreBall.transform.localScale = new Vector3(1f, 1f, 1f);
        scoreBall.transform.localPosition = position;
        scoreBall.GetComponent<UISprite>().spriteName = spriteName;
        iTween.MoveTo(scoreBall, iTween.Hash("y", 590f, "x", 0, "time", 0.6f, "islocal", true));
        Destroy(scoreBall, 0.3f);
    }

    /// <summary>
    /// Shows the group's score at the tapped tile and raises it in four steps of 80, 60, 40 and 40
    /// units. Taps are released 0.58 s after the start (0.2 + 0.05 + 0.05 + 0.08 + 0.2), and 0.05 s
    /// later Update begins fading the label. For a single tile, only the 0.2 s wait and the release
    /// happen.
    /// </summary>
    private IEnumerator FruitsLabel(Vector3 position, int score)
    {
        if (NumObj > 1)
        {
            float _tempY = 0;
            yield return new WaitForSeconds(0.2f);
            ShowFruitsScore.gameObject.SetActive(true);
            ShowFruitsScore.color = new Color(1, 1, 1, 1);
            _tempY = position.y;
            ShowFruitsScore.transform.localPosition = position;
            ShowFruitsScore.text = score.ToString();

            _tempY += 80;
            iTween.MoveTo(ShowFruitsScore.gameObject, iTween.Hash("y", _tempY, "time", 0.3f, "islocal", true));
            yield return new WaitForSeconds(0.05f);
            _tempY += 60;
            iTween.MoveTo(ShowFruitsScore.gameObject, iTween.Hash("y", _tempY, "time", 0.3f, "islocal", true));

            yield return new WaitForSeconds(0.05f);
            _tempY += 40;
            iTween.MoveTo(ShowFruitsScore.gameObject, iTween.Hash("y", _tempY, "time", 0.3f, "islocal", true));

            yield return new WaitForSeconds(0.08f);
            _tempY += 40;
            iTween.MoveTo(ShowFruitsScore.gameObject, iTween.Hash("y", _tempY, "time", 0.3f, "islocal", true));

            yield return new WaitForSeconds(0.2f);
            ClickStop = false;

            yield return new WaitForSeconds(0.05f);
            ifcolor = true;
            curAlpha = 1;
        }
        else
        {
            yield return new WaitForSeconds(0.2f);
            ClickStop = false;
        }
    }


    /// <summary>
    /// Converts the group's points to a bar fraction n*n*5 / addScore; 6 tiles on level 1 add
    /// 180/1000 = 0.18. The rounded fill is tweened after 0.6 s. At 1 or more it is clamped to 1,
    /// and only the first time does DelayLight start the win. lengthBar keeps the unclamped,
    /// unrounded sum for Returnbarchange.
    /// </summary>
    private void Controlbar()
    {
        if (GameManager.Instance.LevelObj == 1)
            addScore = 1000;
        else
            addScore = 2000;
        lengthBar = barScale + NumObj * (NumObj * 5) / addScore;

        var tempBarScale = float.Parse((barScale + NumObj * (NumObj * 5) / addScore).ToString("#0.0000"));
        if (tempBarScale < 1)
        {
            iTween.ValueTo(gameObject,
                iTween.Hash("from", barScale, "to", tempBarScale, "time", 0.8f, "delay", 0.6f, "onUpdate", "Progressbar"
                    ));
            barScale = tempBarScale;
        }
        else
        {
            tempBarScale = 1;
            iTween.ValueTo(gameObject,
                iTween.Hash("from", barScale, "to", tempBarScale, "time", 0.8f, "delay", 0.6f, "onUpdate", "Progressbar"
                    ));
            barScale = 1;
            if (isonce) StartCoroutine(DelayLight(1.4f));
        }
    }

    /// <summary>
    /// isonce is cleared before waiting, so a second full bar during the wait cannot start another
    /// win sequence.
    /// </summary>
    private IEnumerator DelayLight(float time)
    {
        isonce = false;
        yield return new WaitForSeconds(time);
        GameManager.Instance.audio.clip = soundWin;
        GameManager.Instance.audio.Play();
        GameManager.Instance.ifwin = true;
    }

    /// <summary>
    /// Gravity toward row 0 in two passes. The first tweens each tile down by num, the number of
    /// empty cells below it in its column, and records every tile that moves. The second moves the
    /// references. Example column, rows 0–3: [X, empty, empty, Y]: Y has num 2, is tweened to row 1
    /// and recorded as (step 2, column j, row 1); the second pass finds row 1 empty and pulls Y
    /// down from row 3. Tweens wait 0.2 s so the pop plays first.
    /// </summary>
    private void FallDown()
    {
        ifsound = false;
        for (int j = 0; j < items.GetLength(1); j++)
        {
            int num = 0;
            for (int i = 0; i < items.GetLength(0); i++)
                if (items[i, j] != null)
                {
                    iTween.MoveTo(items[i, j].gameObject, iTween.Hash("x", j * beadswidth + beadswidth / 2 + TopLeft.x, "y",
                        (i - num) * beadsheight + beadsheight / 2 + TopLeft.y, "time", 0.3f, "delay", 0.2f,
                        "easetype", "easeOutBack", "islocal", true));
                    if (num != 0)
                    {
                        ifsound = true;
                        recodeStep.Add(num);
                        Recodeneedback.Add(j);
                        RecodeneedbackRow.Add(i - num);
                    }
                }
                else
                    num++;
        }

        StartCoroutine(DelaySounds());

        // For each hole, the nearest tile above it is pulled down; the scan stops once the hole is
        // filled or the column top is reached, and empty cells met on the way just copy null.
        for (int n = 0; n < items.GetLength(1); n++)
            for (int b = 0; b < items.GetLength(0); b++)
                //取得缺失元素的位置上下互换
                if (items[b, n] == null)
                    for (int p = b; items[b, n] == null && p + 1 < items.GetLength(0); p++)
                    {
                        if (items[p + 1, n] != null)
                            items[p + 1, n].BeadsPosition = new Vector2(b, n);

                        items[b, n] = items[p + 1, n];
                        items[p + 1, n] = null;
                    }
    }

    /// <summary>
    /// Plays the landing sound 0.3 s later, only if FallDown moved a tile.
    /// </summary>
    private IEnumerator DelaySounds()
    {
        if (ifsound)
        {
            yield return new WaitForSeconds(0.3f);
            ExtraSounds.audio.clip = soundClick;
            ExtraSounds.audio.Play();
        }
    }

    /// <summary>
    /// Closes fully empty columns. The first pass goes left to right: col counts empty columns seen
    /// so far, each tile is tweened to column j - col, and each shifted column is recorded once as
    /// (destination, shift). The second pass goes right to left and, for each empty column, shifts
    /// every column to its right one place left in the grid. Example: with columns 2 and 4 empty,
    /// old column 3 ends in 2 and old column 5 in 3, in both the tweens and the grid.
    /// </summary>
    private void LeftMove()
    {
        int col = 0;
        int replace = 0;
        //首先左移Fruits
        for (int j = 0; j < items.GetLength(1); j++)
        {
            int num = 0;
            for (int i = 0; i < items.GetLength(0); i++)
                if (items[i, j] == null)
                {
                    num++;
                    // col grows only when the last row of a column has been reached with every
                    // cell empty.
                    if (num == items.GetLength(0))
                        col++;
                }
                else
                {
                    iTween.MoveTo(items[i, j].gameObject, iTween.Hash("x", (j - col) * beadswidth + beadswidth / 2 + TopLeft.x, "y",
                        i * beadsheight + beadsheight / 2 + TopLeft.y, "time", 0.3f, "delay", 0.2f,
                        "easetype", "easeOutBack", "islocal", true));

                    // The Contains check keeps a column from being recorded again for each of its
                    // tiles.
                    if (col > 0)
                    {
                        // for finding position
                        if (recodeRightcol.Contains(j - col)) continue;
                        recodeLeftstep.Add(col);
                        recodeRightcol.Add(j - col);
                    }
                }
        }

        for (int j = items.GetLength(1) - 1; j >= 0; j--)
        {
            int num = 0;
            for (int i = 0; i < items.GetLength(0); i++)
            {
                if (items[i, j] == null)
                {
                    num++;
                    if (num == items.GetLength(0))
                    {
                        emptyColumn = j;
                        ifOpen = true;
                    }
                }

                // ifOpen is tested inside the row loop, so the shift happens as soon as the last
                // row confirms the column is empty, and the flag is then reset.
                if (ifOpen)
                {
                    for (int p = 0; p < items.GetLength(0); p++)
                        for (int q = emptyColumn; q < items.GetLength(1); q++)
                        {
                            replace = q;
                            if (replace + 1 < items.GetLength(1))
                            {
                                if (items[p, replace + 1] != null)
                                    items[p, replace + 1].BeadsPosition = new Vector2(p, q);

                                items[p, q] = items[p, replace + 1];
                                items[p, replace + 1] = null;
                            }
                        }

                    ifOpen = false;
                    emptyColumn = 0;
                }
            }
        }
    }

    /// <summary>
    /// Checks whether any move remains by flood-filling from every tile and counting tiles whose
    /// group has a single tile. The selection is reset after every cell, so this discards any
    /// current selection and may only run after its users are done. If every tile is isolated, or
    /// no tile remains (0 equals 0), Escape is disabled and the end sequence starts.
    /// </summary>
    private void DisappearAll()
    {
        destroyNum = 0;
        remainStar = 0;
        for (int m = 0; m < items.GetLength(0); m++)
            for (int n = 0; n < items.GetLength(1); n++)
            {
                if (items[m, n] != null)
                {
                    ChoiceAppear(m, n);
                    if (NumObj == 1) destroyNum++;
                    remainStar++;
                }

                blueObj.Clear();
                locationObj.Clear();
                NumObj = 0;
                ifDestroy = new bool[items.GetLength(0), items.GetLength(1)];
            }

        if (destroyNum == remainStar)
        {
            print("My Project will be OK!!!");
            ifControl = false;
            StartCoroutine(FlashAnim());
        }
    }

    /// <summary>
    /// After 1 s shows the 2000 bonus and blinks the remaining tiles four times (off/on 0.16/0.08,
    /// 0.08/0.08, 0.16/0.08, 0.32/0), then hands over to delayDestroy.
    /// </summary>
    private IEnumerator FlashAnim()
    {
        int StartCount = 0;
        int addscore = 2000;
        float DisAppearTime = 0;
        float AppearTime = 0;
        yield return new WaitForSeconds(1f);
        ShowAddScore.gameObject.SetActive(true);
        EndAddScore.gameObject.SetActive(true);
        EndAddScore.text = addscore.ToString();
        for (int i = 0; i < 4; i++)
        {
            switch (i)
            {
                case 0:
                case 2:
                    DisAppearTime = 0.16f;
                    AppearTime = 0.08f;
                    break;
                case 1:
                    DisAppearTime = 0.08f;
                    AppearTime = 0.08f;
                    break;
                case 3:
                    DisAppearTime = 0.32f;
                    AppearTime = 0;
                    break;
            }
            ShowFruits(false);
            yield return new WaitForSeconds(DisAppearTime);
            ShowFruits(true);
            yield return new WaitForSeconds(AppearTime);
        }
        StartCoroutine(delayDestroy(addscore, StartCount));
    }

    /// <summary>
    /// Sets the active state of every remaining tile.
    /// </summary>
    private void ShowFruits(bool ifshow)
    {
        for (int i = items.GetLength(0) - 1; i >= 0; i--)
            for (int j = items.GetLength(1) - 1; j >= 0; j--)
            {
                if (items[i, j] == null) continue;
                items[i, j].gameObject.SetActive(ifshow);
            }
    }

    /// <summary>
    /// Pops the remaining tiles from the last row and column backwards. The k-th tile, counted from
    /// 0, deducts 20 + 40k from the 2000 bonus, which totals 20k² after k tiles: 3 leftovers keep
    /// 1820, and 10 or more leave 0. Once the bonus hits 0, later pops skip the 0.2 s wait. The
    /// remaining bonus then goes to score and bar, and clearing ifStop ends tapping.
    /// </summary>
    private IEnumerator delayDestroy(int addscore, int StartCount)
    {
        yield return new WaitForSeconds(1f);
        for (int i = items.GetLength(0) - 1; i >= 0; i--)
        {
            for (int j = items.GetLength(1) - 1; j >= 0; j--)
            {
                if (items[i, j] == null) continue;
                if (addscore > 0)
                {
                    addscore -= 20 + 40 * StartCount;
                    StartCount++;
                }

                audio.clip = soundExplosion;
                audio.Play();
                if (!ifDelay)
                    yield return new WaitForSeconds(0.2f);
                var DestroyEffect = (GameObject)Instantiate(effectDestroy);
                var anim = DestroyEffect.GetComponent<UISpriteAnimation>();
                DestroyEffect.transform.parent = transform;
                DestroyEffect.transform.localScale = new Vector3(1f, 1f, 1f);
                DestroyEffect.transform.localPosition = items[i, j].transform.localPosition;
                anim.Reset();
                anim.framesPerSecond = 38;
                // The destroy effect plays frames named after the tile's current sprite name plus
                // "_" at 38 frames per second and is removed after 0.4 s.
                anim.namePrefix = items[i, j].Sprite.spriteName + "_";
                Destroy(DestroyEffect, 0.4f);
                Destroy(items[i, j].gameObject);
                EndAddScore.text = addscore.ToString();
                //每消失一个元素判断是否是最后一个元素0.4f后消除正常进行
                if (addscore == 0)
                    ifDelay = true;
            }
        }

        iTween.ValueTo(gameObject, iTween.Hash("from", ScoreObj, "to", ScoreObj + addscore, "time", 0.8f, "onUpdate", "showScore"));

        if (isControlbar)
        {
            delayTimeScore = 0;
            // The bonus is turned into bar fill with addScore as last set by Controlbar or
            // Returnbarchange.
            float _gtBar = float.Parse((barScale + addscore / addScore).ToString("#0.0000"));
            if (_gtBar < 1)
            {
                iTween.ValueTo(gameObject,
                    iTween.Hash("from", barScale, "to", _gtBar, "time", 0.8f, "delay", 0.6f, "onUpdate", "Progressbar"));
                barScale = _gtBar;
            }
            else
            {
                iTween.ValueTo(gameObject,
                    iTween.Hash("from", barScale, "to", 1f, "time", 0.8f, "delay", 0.6f, "onUpdate", "Progressbar"));
                barScale = 1;
                Debug.Log("<color=yellow>" + isonce + "</color>");
                if (isonce)
                {
                    StartCoroutine(DelayLight(0.2f));
                    delayTimeScore = 1;
                }
            }
        }

        ScoreObj += addscore;
        Debug.Log("delayTimeScore" + delayTimeScore);
        // With the win triggered, the bonus display stays 2 s instead of 1.
        yield return new WaitForSeconds(delayTimeScore + 1f);
        ShowAddScore.gameObject.SetActive(false);
        EndAddScore.gameObject.SetActive(false);
        ifAddLevel = false;
        ifStop = false;
        ClearData();
    }

    /// <summary>
    /// For a selection of two or more, stops bouncing and returns any tile that is off its rest
    /// position or scale to its row height and full scale. Selected tiles then switch to "click-"
    /// sprites and the others to their plain sprite, and BlockBounce bounces the selected ones.
    /// </summary>
    private void ChangeBlockState()
    {
        if (NumObj > 1)
        {
            for (int i = 0; i < items.GetLength(0); i++)
                for (int j = 0; j < items.GetLength(1); j++)
                {
                    if (items[i, j] == null) continue;
                    StopCoroutine("BounceAnim");
                    if (items[i, j].transform.localScale != new Vector3(1, 1, 1) ||
                        items[i, j].transform.localPosition !=
                        new Vector3(j * beadswidth + beadswidth / 2 + TopLeft.x, i * beadsheight + beadsheight / 2 + TopLeft.y,
                            0))
                    {
                        iTween.MoveTo(items[i, j].gameObject,
                            iTween.Hash("y", i * beadsheight + beadsheight / 2 + TopLeft.y, "time", 0.2f, "easetype",
                                iTween.EaseType.easeOutBack, "islocal", true));
                        iTween.ScaleTo(items[i, j].gameObject, new Vector3(1, 1, 1), 0.2f);
                    }
                }

            SelectedFruits = new List<GameObject>();
            //根据状态改变元素Sprite
            for (int i = 0; i < items.GetLength(0); i++)
                for (int j = 0; j < items.GetLength(1); j++)
                {
                    if (items[i, j] == null) continue;
                    if (ifDestroy[i, j])
                    {
                        items[i, j].Sprite.spriteName = "click-" + items[i, j].transform.gameObject.tag;
                        SelectedFruits.Add(items[i, j].gameObject);
                    }
                    else
                    {
                        items[i, j].Sprite.spriteName = items[i, j].transform.gameObject.tag;
                    }
                }

            BlockBounce.Instance.Bounce(SelectedFruits);
        }
    }

    /// <summary>
    /// Same as ChangeBlockState but for any non-empty selection, marking selected tiles by showing
    /// EffectWhiteBox instead of changing their sprite.
    /// </summary>
    private void ShowFrame()
    {
        if (NumObj > 0)
        {
            for (int i = 0; i < items.GetLength(0); i++)
                for (int j = 0; j < items.GetLength(1); j++)
                {
                    if (items[i, j] == null) continue;
                    StopCoroutine("BounceAnim");
                    if (items[i, j].transform.localScale != new Vector3(1, 1, 1) ||
                        items[i, j].transform.localPosition !=
                        new Vector3(j * beadswidth + beadswidth / 2 + TopLeft.x, i * beadsheight + beadsheight / 2 + TopLeft.y,
                            0))
                    {
                        iTween.MoveTo(items[i, j].gameObject,
                            iTween.Hash("y", i * beadsheight + beadsheight / 2 + TopLeft.y, "time", 0.2f, "easetype",
                                iTween.EaseType.easeOutBack, "islocal", true));
                        iTween.ScaleTo(items[i, j].gameObject, new Vector3(1, 1, 1), 0.2f);
                    }
                }

            SelectedFruits = new List<GameObject>();

            //根据状态改变元素Sprite
            for (int i = 0; i < items.GetLength(0); i++)
                for (int j = 0; j < items.GetLength(1); j++)
                {
                    if (items[i, j] == null) continue;
                    if (ifDestroy[i, j])
                    {
                        items[i, j].EffectWhiteBox.gameObject.SetActive(true);
                        SelectedFruits.Add(items[i, j].gameObject);
                    }
                    else
                    {
                        items[i, j].EffectWhiteBox.gameObject.SetActive(false);
                    }
                }

            BlockBounce.Instance.Bounce(SelectedFruits);
        }
    }

    /// <summary>
    /// For two or more tiles, label 0 shows the count and label 2 the score the group would give (6
    /// tiles show "6" and "180"), and all labels fade in. For a single tile they fade out, but the
    /// loop stops at the first label that is already transparent.
    /// </summary>
    private void ScoreShowText()
    {
        if (NumObj > 1)
        {
            LabelPrompts[0].text = NumObj.ToString();
            LabelPrompts[2].text = (NumObj * (NumObj * 5)).ToString();
            for (int i = 0; i < LabelPrompts.Length; i++)
            {
                LabelPrompts[i].gameObject.SetActive(true);
                LabelColorChange(LabelPrompts[i], 0, 1);
            }
        }
        else if (NumObj == 1)
            for (int i = 0; i < LabelPrompts.Length; i++)
            {
                if (LabelPrompts[i].color.a == 0)
                    return;
                LabelColorChange(LabelPrompts[i], 1, 0);
            }
    }

    /// <summary>
    /// ResetToBeginning restarts the 0.3 s fade from alphafrom even if an earlier fade is still
    /// running.
    /// </summary>
    private void LabelColorChange(UILabel label, int alphafrom, int alphato)
    {
        var alp = UITweener.Begin<TweenAlpha>(label.gameObject, 0.3f);
        alp.enabled = true;
        alp.from = alphafrom;
        alp.to = alphato;
        alp.ResetToBeginning();
    }

    //toJudgmnet
    private void ChangeState()
    {
        // Rebuilds the mask from locationObj; only occupied cells are cleared first, so marks on
        // empty cells stay.
        for (int i = 0; i < items.GetLength(0); i++)
            for (int j = 0; j < items.GetLength(1); j++)
            {
                if (items[i, j] == null) continue;
                ifDestroy[i, j] = false;
            }

        for (int i = 0; i < locationObj.Count; i++)
            ifDestroy[(int)locationObj[i].x, (int)locationObj[i].y] = true;
    }

    /// <summary>
    /// Places four preset shapes, each of a type drawn from count to 4 because the integer
    /// Random.Range excludes its maximum. Level 1 (count 1) can use all four shapes, while level 2
    /// (count 2) never gets the cross. num is the shape length: 5 from the level 1 call and 3 from
    /// level 2.
    /// </summary>
    private void rangeposition(int count, int num)
    {
        int _index;

        //最坏情况
        _index = UnityEngine.Random.Range(count, 5);
        rangefruits(_index, num);

        _index = UnityEngine.Random.Range(count, 5);
        rangefruits(_index, num);

        _index = UnityEngine.Random.Range(count, 5);
        rangefruits(_index, num);

        _index = UnityEngine.Random.Range(count, 5);
        rangefruits(_index, num);
    }

    /// <summary>
    /// Retries random anchors until the chosen shape fits on free cells: 1 cross, 2 L, 3 vertical
    /// line, 4 horizontal line. The anchor ranges keep the checked cells inside the grid; the cross
    /// centre comes from 1 to 7, so its 3×3 box stays within 0 to 8.
    /// </summary>
    private void rangefruits(int count, int num)
    {
        switch (count)
        {
            case 1:
                iscross = false;
                while (!iscross)
                {
                    int m = Random.Range(1, 8);
                    int n = Random.Range(1, 8);
                    defaultfruit_cross(m, n);
                }

                break;
            case 2:
                isL = false;
                while (!isL)
                {
                    int m = Random.Range(0, 7);
                    int n = Random.Range(0, 7);
                    defaultfruits_L(m, n, num);
                }

                break;
            case 3:
                isvertical = false;
                while (!isvertical)
                {
                    int m = Random.Range(2, 7);
                    int n = Random.Range(0, 9);
                    defaultfruits_vertical(m, n, num);
                }

                break;
            case 4:
                islevel = false;
                while (!islevel)
                {
                    int m = Random.Range(0, 9);
                    int n = Random.Range(2, 7);

                    defaultfruits_level(m, n, num);
                }

                break;
        }
    }

    /// <summary>
    /// Needs the whole 3×3 box around (m, n) free, then places a plus of five tiles of one prefab,
    /// picked by index 0 to 4 in CopyObj.
    /// </summary>
    private void defaultfruit_cross(int m, int n)
    {
        for (int i = m - 1; i < m + 2; i++)
            for (int j = n - 1; j < n + 2; j++)
                if (isdefault[i, j])
                    return;

        int value = Random.Range(0, 5);
        fruitinformation(m, n, value);
        if (m - 1 >= 0)
            fruitinformation(m - 1, n, value);
        if (m + 1 < items.GetLength(0))
            fruitinformation(m + 1, n, value);
        if (n - 1 >= 0)
            fruitinformation(m, n - 1, value);
        if (n + 1 < items.GetLength(1))
            fruitinformation(m, n + 1, value);

        iscross = true;
    }

    /// <summary>
    /// Needs the 3×3 box starting at (m, n) free, then places (m, n), (m+1, n) and (m, n+1), plus
    /// (m+2, n) and (m, n+2) when num is 5, forming an L with its corner at (m, n).
    /// </summary>
    private void defaultfruits_L(int m, int n, int num)
    {
        for (int i = m; i < m + 3; i++)
            for (int j = n; j < n + 3; j++)
                if (isdefault[i, j])
                    return;

        int value = Random.Range(0, 5);
        fruitinformation(m, n, value);

        if (num == 5)
        {
            if (m + 2 < items.GetLength(0))
                fruitinformation(m + 2, n, value);
            if (n + 2 < items.GetLength(1))
                fruitinformation(m, n + 2, value);
        }

        if (m + 1 < items.GetLength(0))
            fruitinformation(m + 1, n, value);
        if (n + 1 < items.GetLength(1))
            fruitinformation(m, n + 1, value);

        isL = true;
    }

    /// <summary>
    /// Line of num tiles in column n centred on row m; drawing m from 2 to 6 keeps rows m-2 and m+2
    /// inside the grid.
    /// </summary>
    private void defaultfruits_vertical(int m, int n, int num)
    {
        if (num == 5)
        {
            for (int i = m - 2; i < m + 3; i++)
                if (isdefault[i, n])
                    return;
        }
        else
        {
            for (int i = m - 1; i < m + 2; i++)
                if (isdefault[i, n])
                    return;
        }

        int value = Random.Range(0, 5);
        fruitinformation(m, n, value);
        if (num == 5)
        {
            if (m - 2 >= 0)
                fruitinformation(m - 2, n, value);
            if (m + 2 < items.GetLength(0))
                fruitinformation(m + 2, n, value);
        }

        if (m - 1 >= 0)
            fruitinformation(m - 1, n, value);
        if (m + 1 < items.GetLength(0))
            fruitinformation(m + 1, n, value);

        isvertical = true;
    }

    /// <summary>
    /// Line of tiles in row m centred on column n; drawing n from 2 to 6 keeps columns n-2 and n+2
    /// inside the grid.
    /// </summary>
    private void defaultfruits_level(int m, int n, int num)
    {
        if (num == 5)
        {
            for (int j = n - 2; j < n + 3; j++)
                if (isdefault[m, j])
                    return;
        }
        else
        {
            for (int j = n - 2; j < n + 2; j++)
                if (isdefault[m, j])
                    return;
        }

        int value = Random.Range(0, 5);
        fruitinformation(m, n, value);
        if (num == 5)
        {
            if (n - 2 >= 0)
                fruitinformation(m, n - 2, value);
            if (n + 2 < items.GetLength(1))
                fruitinformation(m, n + 2, value);
        }

        if (n - 1 >= 0)
            fruitinformation(m, n - 1, value);
        if (n + 1 < items.GetLength(1))
            fruitinformation(m, n + 1, value);

        islevel = true;
    }


    /// <summary>
    /// Does nothing on a preset cell, so the first shape to claim a cell keeps it; marking
    /// isdefault also makes Copyfruits skip the cell.
    /// </summary>
    private void fruitinformation(int m, int n, int k)
    {
        if (isdefault[m, n])
            return;

        items[m, n] = (Instantiate(CopyObj[k].gameObject) as GameObject).GetComponent<BlockItem>();
        BeadsState(m, n);
        isdefault[m, n] = true;
    }

    /// <summary>
    /// Resuming (HalfWork) rebuilds the board from the snapshot written by SaveState and then drops
    /// the snapshot. A new game places level presets, on levels 1 and 2 only, and fills the rest
    /// randomly.
    /// </summary>
    public void CopyObject()
    {
        if (UserData.Instance.HalfWork)
        {
            // Pairs every saved entry with every prefab and keeps the pairs with equal tags; the
            // query is deferred, so the prefabs are instantiated while the foreach below runs.
            var tempBlocks = UserData.Instance.BlockMatrix.SelectMany(b => CopyObj, (b, c) => new
                                                                                                {
                                                                                                    b = b, 
                                                                                                    c = c
                                                                                                })
                .Where(a => a.b.tag == a.c.transform.tag).Select(a => new
                {
                    a,
                    block = (Instantiate(a.c) as GameObject).GetComponent<BlockItem>()
                })
                .Select(a => new { block = a.block, x = a.a.b.x, y = a.a.b.y });
            foreach (var block in tempBlocks)
            {
                items[block.x, block.y] = block.block;
                BeadsState(block.x,block.y);
            }
            UserData.Instance.BlockMatrix = null;
            ifControl = true;
        }
        else
        {
            if (GameManager.Instance.LevelObj == 1)
                rangeposition(1, 5);

            if (GameManager.Instance.LevelObj == 2)
                rangeposition(2, 3);

            Copyfruits();
        }
    }

    /// <summary>
    /// Fills every cell not taken by a preset with a random one of the first five prefabs, then
    /// enables Escape and clears the preset mask.
    /// </summary>
    private void Copyfruits()
    {
        for (int i = 0; i < items.GetLength(0); i++)
            for (int j = 0; j < items.GetLength(1); j++)
            {
                if (isdefault[i, j]) continue;
                int value = Random.Range(0, 5);
                items[i, j] = (Instantiate(CopyObj[value].gameObject) as GameObject).GetComponent<BlockItem>();
                BeadsState(i, j);
            }

        ifControl = true;
        isdefault = new bool[items.GetLength(0), items.GetLength(1)];
    }

    /// <summary>
    /// Sizes the tile and its three overlay sprites to the cell, stores its grid position, parents
    /// it to the board and places it at the cell centre (j*w + w/2, i*h + h/2) + TopLeft. The
    /// overlays start hidden. Tiles created anywhere in this class pass through here.
    /// </summary>
    private void BeadsState(int i,int j)
    {        
        BeadsConditionChange(items[i, j].gameObject, (int)beadswidth, (int)beadsheight);
        items[i, j].BeadsPosition = new Vector2(i, j);
        items[i, j].transform.parent = transform;
        items[i, j].transform.localScale = new Vector3(1, 1, 1);
        items[i, j].transform.localPosition = new Vector3((j * beadswidth) + (beadswidth / 2), (i * beadsheight) + (beadsheight / 2), 0) +
                                              TopLeft;
        GameObject BlackObj = items[i, j].EffectWhiteBox.gameObject;
        BeadsConditionChange(BlackObj, (int)beadswidth, (int)beadsheight);
        BlackObj.SetActive(false);

        GameObject HighlightObj = items[i, j].EffectHighlight.gameObject;
        BeadsConditionChange(HighlightObj, (int)beadswidth, (int)beadsheight);
        HighlightObj.SetActive(false);

        GameObject WhiteObj = items[i, j].EffectWhiteBackground.gameObject;
        BeadsConditionChange(WhiteObj, (int)beadswidth, (int)beadsheight);
        WhiteObj.SetActive(false);
    }

    /// <summary>
    /// Sets the UISprite size of the given object; the widths passed in are cell sizes truncated to
    /// int.
    /// </summary>
    private void BeadsConditionChange(GameObject Element, int width, int height)
    {
        var Condition = Element.GetComponent<UISprite>();
        Condition.width = width;
        Condition.height = height;
    }

    /// <summary>
    /// Snapshot of every occupied cell as tag, x = row and y = column, the layout CopyObject reads
    /// back.
    /// </summary>
    public void SaveState()
    {
        List<BlockItemInfo> infomations = new List<BlockItemInfo>();
        for (int i = 0; i < items.GetLength(0); i++)
        {
            for (int j = 0; j < items.GetLength(1); j++)
            {
                if(items[i,j]== null) continue;
                infomations.Add(new BlockItemInfo()
                {
                    tag = items[i, j].transform.tag,
                    x = i,
                    y = j
                });
            }
        }

        UserData.Instance.BlockMatrix = infomations;
    }

    //  公用方法;
    private IEnumerator delayDisappear(GameObject obj)
    {
        // Hides the object's SpriteRenderer after 0.5 s.
        yield return new WaitForSeconds(0.5f);
        obj.GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// Named as the onUpdate target in the iTween.ValueTo calls, which invoke it by name with each
    /// tweened score, so its name must match those strings.
    /// </summary>
    private void showScore(int score)
    {
        TopBar.TopUI.ShowGetScore.text = score.ToString();
    }

    /// <summary>
    /// onUpdate target for the bar tweens, invoked by name with each tweened fill between 0 and 1.
    /// </summary>
    private void Progressbar(float scaleBar)
    {
        scoreProgress.fillAmount = scaleBar;
    }
}
