/*
 * Shows the current level and its score while the battle scene loads in the background, filling a
 * bar from the load progress and bouncing five grid items. Start launches two coroutines:
 * LoadLevel waits one second and then starts the async load, which Update polls each frame;
 * BounceAnimation loops for as long as this object lives.
 */
using System.Collections;
using UnityEngine;

public class LoadingScene : MonoBehaviour
{
    public UILabel stage;
    public UILabel score;
    public UISprite progress;
    public AudioClip soundButton;
    public UIGrid ItemBounce;

    /// <summary>
    /// Stays null until LoadLevel starts the load, so Update leaves the bar at zero during the
    /// one-second wait.
    /// </summary>
    AsyncOperation async;
    public static string Name { get { return "LoadingScene"; } }
    private void Awake()
    {
        audio.volume = UserData.Instance.Volume;
        audio.clip = soundButton;
        audio.Play();
    }
    private void Start()
    {
        stage.text = UserData.Instance.Level.ToString();
        score.text = table.TableLevel.GetScore(UserData.Instance.Level).ToString();
        progress.fillAmount = 0;
        StartCoroutine(LoadLevel());
        StartCoroutine(BounceAnimation());
    }

    IEnumerator LoadLevel()
    {
        string levelName = BattleScene.Name;
        // When the battle scene is already the loaded level, nothing is loaded, async stays null
        // and the bar never fills.
        if (Application.loadedLevelName != levelName)
        {
            yield return new WaitForSeconds(1);
            async = Application.LoadLevelAsync(levelName);
            yield return async;
        }
    }
    IEnumerator BounceAnimation()
    {
        // Assumes the grid has at least five children, and snaps each one's local y to 0 before
        // bouncing.
        for (int i = 0; i < 5; i++)
        {
            Vector3 startPosition = ItemBounce.GetChild(i).transform.localPosition;
            startPosition.y = 0;
            ItemBounce.GetChild(i).transform.localPosition = startPosition;
        }
        while (true)
        {
            // Each item rises 20 units over 0.1 s and then starts falling while the next one
            // rises, so a wave runs from child 0 to child 4. A further 0.1 s pause makes each full
            // cycle 0.6 s.
            for (int i = 0; i < 5; i++)
            {
                // Rise and fall are measured from the position stored on ItemPosition, not from
                // the current local position.
                Vector3 position = ItemBounce.GetChild(i).transform.GetComponent<ItemPosition>().position;
                TweenPosition Tween;
                Tween = UITweener.Begin<TweenPosition>(ItemBounce.GetChild(i).gameObject, 0.1f);
                Tween.enabled = true;
                Tween.from = position;
                Tween.to = (position + new Vector3(0, 20, 0));
                yield return new WaitForSeconds(0.1f);
                Tween = UITweener.Begin<TweenPosition>(ItemBounce.GetChild(i).gameObject, 0.1f);
                Tween.enabled = true;
                Tween.from = (position + new Vector3(0, 20, 0));
                Tween.to = position;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
    private void Update()
    {
        if (async != null)
        {
            progress.fillAmount = async.progress;
        }
    }
}
