// Stand-in for iTween: MoveTo, ScaleTo, ScaleFrom, ColorTo and ValueTo run linearly on the
// simulated clock as a component on the target; a new tween of the same kind replaces the old.
// ValueTo's onUpdate is sent by name to the target with the value (an int when from/to are ints).
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutBack, easeOutExpo }

    string kind;
    Hashtable args;
    float startAt, time;
    bool begun;
    Vector3 fromV, toV;
    Color fromC, toC;

    public static Hashtable Hash(params object[] pairs)
    {
        var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < pairs.Length; i += 2) table[pairs[i]] = pairs[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("x", scale.x, "y", scale.y, "z", scale.z, "time", time)); }
    public static void ColorTo(GameObject target, Color color, float time) { Launch(target, "color", Hash("color", color, "time", time)); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, "value", args); }

    public static void ScaleFrom(GameObject target, Vector3 scale, float time)
    {
        var to = target.transform.localScale;
        target.transform.localScale = scale;
        ScaleTo(target, Hash("x", to.x, "y", to.y, "z", to.z, "time", time));
    }

    static void Launch(GameObject target, string kind, Hashtable args)
    {
        foreach (var old in target.GetComponents<iTween>().Where(t => t.kind == kind && (kind != "value" || Equals(t.args["onupdate"], args["onupdate"]))))
        {
            old.enabled = false;
            Destroy(old);
        }
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.startAt = Time.time + (args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f);
    }

    bool Local { get { return args.ContainsKey("islocal") && (bool)args["islocal"]; } }

    Vector3 Target(Vector3 current)
    {
        return new Vector3(args.ContainsKey("x") ? Convert.ToSingle(args["x"]) : current.x,
            args.ContainsKey("y") ? Convert.ToSingle(args["y"]) : current.y,
            args.ContainsKey("z") ? Convert.ToSingle(args["z"]) : current.z);
    }

    void Begin()
    {
        begun = true;
        if (kind == "move") fromV = Local ? transform.localPosition : transform.position;
        if (kind == "scale") fromV = transform.localScale;
        toV = Target(fromV);
        var widget = GetComponent<UIWidget>();
        // Only a UIWidget's color is tweened, while iTween's ColorTo works on renderer materials,
        // GUI textures, GUI text and lights.
        if (kind == "color" && widget != null) { fromC = widget.color; toC = (Color)args["color"]; }
    }

    void Update()
    {
        if (Time.time + 1e-4f < startAt) return;
        if (!begun) Begin();
        // Any easetype in args is ignored, while iTween itself eases with easeOutExpo when none is
        // given.
        float f = time <= 0 ? 1f : Mathf.Clamp01((Time.time - startAt) / time + 1e-4f);
        if (kind == "move" && Local) transform.localPosition = Vector3.Lerp(fromV, toV, f);
        else if (kind == "move") transform.position = Vector3.Lerp(fromV, toV, f);
        else if (kind == "scale") transform.localScale = Vector3.Lerp(fromV, toV, f);
        else if (kind == "color" && GetComponent<UIWidget>() != null) GetComponent<UIWidget>().color = Color.Lerp(fromC, toC, f);
        else if (kind == "value" && args.ContainsKey("onupdate"))
        {
            object from = args["from"], to = args["to"];
            float value = Mathf.Lerp(Convert.ToSingle(from), Convert.ToSingle(to), f);
            gameObject.SendMessage((string)args["onupdate"], from is int && to is int ? (object)Mathf.RoundToInt(value) : value);
        }
        // oncomplete and onstart callbacks in args are never sent, unlike in iTween.
        if (f >= 1f)
        {
            enabled = false;
            Destroy(this);
        }
    }
}
