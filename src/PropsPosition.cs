/*
 * Copies its TweenPosition's from, to and delay in Awake, keeping a snapshot even if the tween is
 * changed later.
 */
using UnityEngine;

public class PropsPosition : MonoBehaviour {

    public Vector3 PropsFrom;
    public Vector3 PropsTo;
    public float PropsDelay;
    void Awake()
    {
        PropsFrom = transform.GetComponent<TweenPosition>().from;
        PropsTo = transform.GetComponent<TweenPosition>().to;
        PropsDelay = transform.GetComponent<TweenPosition>().delay;
    }
}
