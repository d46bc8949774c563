/*
 * Runs the pause dialog in the battle scene. ShowStopWindow plays a click and runs
 * WindowConditionChange, which shows the low cull mask, sets BlockMatrix.Instance.ifStop and
 * BottomBar.ShowShop to false, and scales the dialog from zero to 1.2 and then to 1. CancleStop
 * restores both flags, hides the dialog and sets its scale back to zero. The continue button saves
 * the board state, copies the level and score into UserData, and loads the menu scene.
 */
using System.Collections;
using UnityEngine;

public class StopWindow : MonoBehaviour
{
    public static StopWindow stopFunction;
    public UI2DSprite buttonCancel;
    public UI2DSprite buttonContinue;
    public UI2DSprite buttonStopGame;
    public AudioClip soundButton;
    public AudioSource ExitSound;

    private Vector3 ScaleFrom = new Vector3(0, 0, 0);
    private Vector3 ScaleTo = new Vector3(1.2f, 1.2f, 1.2f);
    private Vector3 ScaleNormal = new Vector3(1f, 1f, 1f);

    void Awake()
    {
        stopFunction = this;
        audio.volume = UserData.Instance.Volume;
    }

    void Start()
    {
        // CancleStop deactivates the dialog, so its click is played through this separate source
        // found by name.
        ExitSound = GameObject.Find("ExtraSounds").GetComponent<AudioSource>();
        UIEventListener.Get(buttonCancel.gameObject).onClick = CancleStop;
        UIEventListener.Get(buttonContinue.gameObject).onClick = ExitFunction;

    }

    public void ShowStopWindow(GameObject obj)
    {
        audio.clip = soundButton;
        audio.Play();
     
        StartCoroutine(WindowConditionChange());
    }
   
    public void CancleStop(GameObject obj)
    {
        ExitSound.clip = soundButton;
        ExitSound.Play();
        BattleScene.LowCullMask.SetActive(false);
        BlockMatrix.Instance.ifStop = true;
        BottomBar.ShowShop = true;
        BattleScene.FindStopWindow.SetActive(false);
        // Resets the scale to zero so the next opening grows from nothing.
        BattleScene.FindStopWindow.transform.localScale = ScaleFrom;
    }

    /// <summary>
    /// Save and exit the game
    /// </summary>
    private void ExitFunction(GameObject obj)
    {
        audio.clip = soundButton;
        audio.Play();
        /*functions that can be obtained when exit*/
        BlockMatrix.Instance.SaveState();
        UserData.Instance.Level = GameManager.Instance.LevelObj;
        UserData.Instance.GetScoreObj = GameManager.Instance.GetScore;
        Application.LoadLevel(MenuScene.Name);
    }

    IEnumerator WindowConditionChange()
    {
        BattleScene.LowCullMask.SetActive(true);
        BlockMatrix.Instance.ifStop = false;
        BottomBar.ShowShop = false;

        // Scales from zero to 1.2 over 0.15 s, then from 1.2 down to 1 over another 0.15 s.
        TweenScale stopScale = UITweener.Begin<TweenScale>(gameObject, 0.15f);
        stopScale.enabled = true;
        stopScale.from = ScaleFrom;
        stopScale.to =ScaleTo;
        yield return new WaitForSeconds(0.15f);
        stopScale = UITweener.Begin<TweenScale>(gameObject, 0.15f);
        stopScale.enabled = true;
        stopScale.from = ScaleTo;
        stopScale.to = ScaleNormal;
    }
}
