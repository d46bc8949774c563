/*
 * Shows a waiting overlay in which two endless coroutines bounce five grid icons in turn and cycle
 * the trailing dots of a status label. The exit button hides the object and sets the static isQuit
 * flag; ItemMove restarts both animations and clears the flag.
 */
using UnityEngine;
using System.Collections;

public class NetworkingShow : MonoBehaviour 
{
    public static NetworkingShow Instance;
    /// <summary>
    /// Static, so other code can see that the user closed the overlay even while it is inactive.
    /// </summary>
    public static bool isQuit = false;

    public UIGrid ItemBounce;
    public UILabel ShowInfo;
    public UITexture buttonExit;
    
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        StartCoroutine(BounceAnimation());
        StartCoroutine(LabelChange());

        UIEventListener.Get(buttonExit.gameObject).onClick = ExitButton;
    }

    void ExitButton(GameObject obj)
    {
        // Deactivating the object also stops its running coroutines.
        gameObject.SetActive(false); 
        isQuit = true;
    }

    public void ItemMove()
    {
        // Stopping first keeps repeated calls from stacking extra loops.
        StopAllCoroutines();
        StartCoroutine(BounceAnimation());
        StartCoroutine(LabelChange());
        isQuit = false;
    }

    IEnumerator BounceAnimation()
    {
        // Expects at least five children in the grid; their heights are reset to zero before
        // bouncing starts.
        for (int i = 0; i < 5; i++)
        {
            Vector3 vector = ItemBounce.GetChild(i).transform.localPosition;
            vector.y = 0f;
            ItemBounce.GetChild(i).transform.localPosition = vector;
        }
        while (true)
        {
            // Each icon rises 20 units from its ItemPosition base in 0.1 seconds, then falls back
            // while the next one rises. A full pass takes 5 × 0.1 + 0.1 = 0.6 seconds.
            for (int i = 0; i < 5; i++)
            {
                var position = ItemBounce.GetChild(i).transform.GetComponent<ItemPosition>().position;
                var tp = UITweener.Begin<TweenPosition>(ItemBounce.GetChild(i).gameObject, 0.1f);
                tp.enabled = true;
                tp.from = position;
                tp.to = position + new Vector3(0f, 20f, 0f);
                yield return new WaitForSeconds(0.1f);
                tp = UITweener.Begin<TweenPosition>(ItemBounce.GetChild(i).gameObject, 0.1f);
                tp.enabled = true;
                tp.from = position + new Vector3(0f, 20f, 0f);
                tp.to = position;
            }
            yield return new WaitForSeconds(0.1f);
        }
        
    }
    
    IEnumerator LabelChange()
    {

        while (true)
        {
            // Shows the same text with one, two and three dots for 0.3 seconds each, a 0.9 second
            // cycle.
            ShowInfo.text = "正在联网同步数据,请保持网络通畅." ;
            yield return new WaitForSeconds(0.3f);
            ShowInfo.text = "正在联网同步数据,请保持网络通畅..";
            yield return new WaitForSeconds(0.3f);
            ShowInfo.text = "正在联网同步数据,请保持网络通畅...";
            yield return new WaitForSeconds(0.3f);
        }
    }


}
