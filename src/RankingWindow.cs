/*
 * Slides a leaderboard panel into view and fills it, then slides it back out on exit. Opening
 * blocks menu input through MenuScene.Instance.ifperform. With no network it shows one row holding
 * the local high score. Otherwise it shows a loading box and sends an "order-score" request with
 * the high score; the reply's callback fills five top-rank rows and three rows around the player
 * before sliding the window in. WindowMove swaps its stored endpoints after each call, so calls
 * alternate between sliding in and sliding out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
//Leaderboard window
public class RankingWindow : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it points at the last instance that started; other code reaches the window
    /// through it.
    /// </summary>
    public static RankingWindow RankingUI;

    TweenPosition tp;
    /// <summary>
    /// The two ends of the next slide. WindowMove swaps them on every call, so together they always
    /// describe the move still to come.
    /// </summary>
    private Vector3 PositionFrom;
    private Vector3 PositionTo;

    public GameObject CullMask;
    public UISprite buttonExit;
    public AudioClip soundButton;

    //TopFiveList
    public UIGrid TopFiveList;

    //MainRolesList
    public UIGrid MainRolesList;

    //NonRolesList
    public GameObject NonRolesList;

    //ShowInternetBox
    public UITexture ShowInternetBox;

    //ShowNonInternet
    public UITexture ShowNonInternet;

    //BackGroundMode
    public Texture NormalBackGround;
    public Texture SpecialBackGround;

    void Start()
    {
        RankingUI = this;
        audio.volume = UserData.Instance.Volume;
        tp = transform.GetComponent<TweenPosition>();
        // The tween's authored endpoints become the first slide, which is the opening move.
        PositionFrom = tp.from;
        PositionTo = tp.to;
        UIEventListener.Get(buttonExit.gameObject).onClick = ExitButton;
    }

    void Update()
    {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes the window only while it sits exactly at the local origin; mid-slide
            // positions fail this test and are ignored.
            if (transform.localPosition==Vector3.zero)
            ExitButton(gameObject);
        }

    }

    /// <summary>
    /// Ranking function of finding people in addition to the information of 5 people
    /// </summary>
    public void ShowRankingWindow(GameObject obj)
    {
        // Returns while another menu action holds input, so repeat taps are ignored while a
        // request is still pending.
        if (!MenuScene.Instance.ifperform) return;
        PlaySound(soundButton);

        // Blocks menu input while the window is open; ExitButton gives it back only after the 0.35
        // s slide, or the reply does when the window does not open.
        MenuScene.Instance.ifperform = false;

        // Offline branch: no request is sent, and only the single local record is filled.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("网络连接失败");
            //Record Box
            TopFiveList.gameObject.SetActive(false);
            MainRolesList.gameObject.SetActive(false);
            NonRolesList.gameObject.SetActive(true);
            Transform RoleRecord = NonRolesList.transform.Find("RankingItem");
            RoleRecord.Find("Name").GetComponent<UILabel>().text = "我";
            RoleRecord.Find("Score").GetComponent<UILabel>().text = UserData.Instance.HighScore.ToString();

            // Display the spell "Nonetwork" / ShowNonInternet"
            StartCoroutine(DelayShowNonInternet());
            CullMask.SetActive(true);
            // Slides in at once and returns; ifperform stays false until ExitButton gives input
            // back.
            WindowMove();
            return;
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            Debug.Log("Warning:确定要在非Wi-Fi状态连接网络吗？这将耗费一定流量");
            Debug.Log("Warning执行显示排行榜");
            ShowInternetBox.gameObject.SetActive(true);
            NetworkingShow.Instance.ItemMove();
            TopFiveList.gameObject.SetActive(true);
            MainRolesList.gameObject.SetActive(true);
            NonRolesList.gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("执行显示排行榜");
            ShowInternetBox.gameObject.SetActive(true);
            NetworkingShow.Instance.ItemMove();
            TopFiveList.gameObject.SetActive(true);
            MainRolesList.gameObject.SetActive(true);
            NonRolesList.gameObject.SetActive(false);
        }

        var request = new HttpRequest("order-score", null);
        request["score"] = UserData.Instance.HighScore;

        StartCoroutine(Global.HTTP.Send(request, delegate(GALLERA.HttpResponse response)
        {
            #region --------------------判断游戏是否切出 || 执行UI层事务--------------------
            // A reply that arrives after the game was left is dropped; only menu input comes back.
            if (NetworkingShow.isQuit)
            {
                MenuScene.Instance.ifperform = true;
                return;
            }

            // On an error reply the window never slides in: the loading box goes and menu input
            // comes back.
            if (response.IsError)
            {
                Debug.Log("网络连接有问题");
                ShowInternetBox.gameObject.SetActive(false);
                MenuScene.Instance.ifperform = true;
                return;
            }


            ShowInternetBox.gameObject.SetActive(false);

            //TopFive
            for(int i=0;i<5;i++)
            {
                Transform TopFiveRecord = TopFiveList.GetChild(i);
              
                Dictionary<string, object> TopFive = response.Data("userlist") as Dictionary<string, object>;
                foreach (KeyValuePair<string, object> item in TopFive)
                {
                    string key = item.Key;
                    Dictionary<string, object> data = item.Value as Dictionary<string, object>;
                    if(int.Parse(key)==i+1)
                    {
                        TopFiveRecord.Find("Name").GetComponent<UILabel>().text = data["uid"].ToString();
                        TopFiveRecord.Find("Score").GetComponent<UILabel>().text = data["score"].ToString();
                        break;
                    }
                }

            }

            //MainRoles
            for(int i=0;i<3;i++)
            {
                var MainRoleRecord = MainRolesList.GetChild(i);

                Dictionary<string, object> MainRole = response.Data("around") as Dictionary<string, object>;
                Dictionary<string, object> table = MainRole["data"] as Dictionary<string, object>;
                int ranking = (int)response.Data("order");
                int count = 0;         
                foreach (KeyValuePair<string, object> items in table)
                {
                    string key = items.Key;
                    if (ranking - int.Parse(key) > 0)
                    {
                        count++;
                    }
                }

                foreach (KeyValuePair<string, object> items in table)
                {
                    string key = items.Key;
                    Dictionary<string, object> datas = items.Value as Dictionary<string, object>;
                    if (int.Parse(key) - ranking + count == i)
                    {
                        // Only the player's own rank gets the special background; every other row
                        // is reset to the normal one.
                        if (ranking == int.Parse(key))
                        {
                            MainRoleRecord.Find("uiBlack").GetComponent<UITexture>().mainTexture = SpecialBackGround;
                        }
                        else
                        {
                            MainRoleRecord.Find("uiBlack").GetComponent<UITexture>().mainTexture = NormalBackGround;
                        }
                        MainRoleRecord.Find("position").GetComponent<UILabel>().text = key;
                        MainRoleRecord.Find("Name").GetComponent<UILabel>().text = datas["uid"].ToString();
                        MainRoleRecord.Find("Score").GetComponent<UILabel>().text = datas["score"].ToString();
                        break;
                    }
                }

                
            }

            #endregion

            // The window slides in only after every row is filled, so it never appears
            // half-populated.
            CullMask.SetActive(true);
            WindowMove();
            return;
        }));
    }

    /// <summary>
    /// Hides the mask and slides the window out; delayChange gives menu input back once the 0.35 s
    /// slide has finished.
    /// </summary>
    private void ExitButton(GameObject obj)
    {
        PlaySound(soundButton);
        CullMask.SetActive(false);
        StartCoroutine(delayChange());
        WindowMove();
    }

    /// <summary>
    /// Starts a 0.35 s tween from PositionFrom to PositionTo, then swaps the two fields. The first
    /// call slides from the authored from to the authored to, and the second call slides back.
    /// </summary>
    private void WindowMove()
    {
        Vector3 va = PositionFrom;
        Vector3 vb = PositionTo;
        tp = UITweener.Begin<TweenPosition>(gameObject, 0.35f);
        tp.enabled = true;
        tp.from = PositionFrom;
        PositionFrom = vb;
        tp.to = PositionTo;
        PositionTo = va;
        // Restarts the tween so it begins from the newly assigned from, not from wherever the
        // previous run stopped.
        tp.ResetToBeginning();
    }

    IEnumerator delayChange()
    {
        // Matches the slide duration in WindowMove.
        yield return new WaitForSeconds(0.35f);
        MenuScene.Instance.ifperform = true;
    }

    private void PlaySound(AudioClip clip)
    {
        audio.clip = clip;
        audio.Play();
    }

    /// <summary>
    /// Hides the notice, waits 0.35 s for the slide, and shows it at full opacity. After a 3 s
    /// delay it fades to transparent over 0.5 s.
    /// </summary>
    private IEnumerator DelayShowNonInternet()
    {
        ShowNonInternet.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.35f);
        ShowNonInternet.gameObject.SetActive(true);
        ShowNonInternet.color=new Color(1,1,1,1);
        TweenAlpha ta = UITweener.Begin<TweenAlpha>(ShowNonInternet.gameObject, 0.5f);
        ta.enabled = true;
        ta.from = 1;
        ta.to = 0;
        ta.delay = 3;
    }

}
