// Stand-in for iTween (tweening library): MoveTo, MoveBy and ScaleBy tweens run by a component on the target, with delay, loops and oncomplete.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum LoopType { none, loop, pingPong }

    enum Kind { MoveTo, MoveBy, ScaleBy }

    Kind kind;
    Hashtable args;
    Vector3 from, to;
    float time, delay, elapsed;
    LoopType loopType;
    bool begun, reverse;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, Kind.MoveTo);
    public static void MoveBy(GameObject target, Hashtable args) => Launch(target, args, Kind.MoveBy);
    public static void ScaleBy(GameObject target, Hashtable args) => Launch(target, args, Kind.ScaleBy);

    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>()) Destroy(tween);
    }

    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.time = Number(args, "time", 1f);
        tween.delay = Number(args, "delay", 0f);
        tween.loopType = args.ContainsKey("looptype") ? (LoopType)args["looptype"] : LoopType.none;
    }

    static float Number(Hashtable args, string key, float otherwise) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise;

    void Begin()
    {
        float unset = kind == Kind.ScaleBy ? 1f : 0f;
        Vector3 amount = args.ContainsKey("amount") ? (Vector3)args["amount"]
            : new Vector3(Number(args, "x", unset), Number(args, "y", unset), Number(args, "z", unset));
        from = kind == Kind.ScaleBy ? transform.localScale : transform.position;
        to = kind == Kind.MoveTo ? (Vector3)args["position"]
            : kind == Kind.MoveBy ? from + transform.rotation * amount
            : Vector3.Scale(from, amount);
    }

    void Apply(Vector3 value)
    {
        if (kind == Kind.ScaleBy) transform.localScale = value;
        else transform.position = value;
    }

    void Update()
    {
        if (delay > 0f) { delay -= Time.deltaTime; return; }
        if (!begun) { Begin(); begun = true; }
        elapsed += Time.deltaTime;
        float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        float eased = p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
        Apply(reverse ? Vector3.Lerp(to, from, eased) : Vector3.Lerp(from, to, eased));
        if (p < 1f) return;
        elapsed = 0f;
        if (loopType == LoopType.pingPong) reverse = !reverse;
        else if (loopType == LoopType.none)
        {
            Destroy(this);
            if (args.ContainsKey("oncomplete"))
            {
                var receiver = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
                receiver.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
