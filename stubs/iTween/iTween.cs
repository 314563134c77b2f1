// Stand-in for iTween (the real script is not on this machine): FadeTo sets the alpha of an object's sprites, and of
// its children's, once the given "delay" + "time" have passed on the simulated clock (no in-between values; the
// easing is not used). Only the members the game calls.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutCubic }

    float alpha, due;

    /// <summary>A table from name/value pairs: Hash("alpha", 0f, "time", 0.15f).</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Fades to args["alpha"]; a new fade on the object replaces the one running there.</summary>
    public static void FadeTo(GameObject target, Hashtable args)
    {
        foreach (var running in target.GetComponents<iTween>()) Destroy(running);
        var tween = target.AddComponent<iTween>();
        tween.alpha = Convert.ToSingle(args["alpha"]);
        tween.due = Time.time + Convert.ToSingle(args["delay"]) + Convert.ToSingle(args["time"]);
    }

    void Update()
    {
        if (Time.time < due) return;
        foreach (var r in GetComponentsInChildren<SpriteRenderer>(true))
        {
            var c = r.color;
            c.a = alpha;
            r.color = c;
        }
        Destroy(this);
    }
}
