// Replacement for the iTween animation package: Hash, ColorTo, MoveTo, ShakePosition and ValueTo,
// each a component on the target that runs over its time in scaled time. Own code, written from the
// calls in src/.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    enum Kind { Color, Move, Shake, Value }

    Kind kind;
    float duration, elapsed;
    Graphic[] graphics;
    Color[] fromColors;
    Color toColor;
    Vector3 fromPosition, toPosition, shakeAmount, shakeOffset;
    float fromValue, toValue;
    string onUpdate;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    static iTween Add(GameObject target, Kind kind, float time)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.duration = time;
        return tween;
    }

    /// <summary>Every Graphic of the object and its children turns to the colour.</summary>
    public static void ColorTo(GameObject target, Color color, float time)
    {
        iTween tween = Add(target, Kind.Color, time);
        tween.graphics = target.GetComponentsInChildren<Graphic>();
        tween.fromColors = tween.graphics.Select(g => g.color).ToArray();
        tween.toColor = color;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        iTween tween = Add(target, Kind.Move, time);
        tween.fromPosition = target.transform.position;
        tween.toPosition = position;
    }

    /// <summary>Shakes by up to the amount each way, less as it ends, then puts the object back.</summary>
    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        Add(target, Kind.Shake, time).shakeAmount = amount;
    }

    /// <summary>The method named "onupdate" on the object's components gets each value from "from"
    /// to "to" over "time"; the last one is exactly "to".</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = Add(target, Kind.Value, Convert.ToSingle(args["time"]));
        tween.fromValue = Convert.ToSingle(args["from"]);
        tween.toValue = Convert.ToSingle(args["to"]);
        tween.onUpdate = (string)args["onupdate"];
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float k = duration <= 0 ? 1f : Mathf.Clamp01(elapsed / duration);
        switch (kind)
        {
            case Kind.Color:
                for (int i = 0; i < graphics.Length; i++)
                    if (graphics[i] != null)
                        graphics[i].color = Color.Lerp(fromColors[i], toColor, k);
                break;
            case Kind.Move:
                transform.position = Vector3.Lerp(fromPosition, toPosition, k);
                break;
            case Kind.Shake:
                transform.position = transform.position - shakeOffset;
                float left = 1f - k;
                shakeOffset = new Vector3(UnityEngine.Random.Range(-1f, 1f) * shakeAmount.x, UnityEngine.Random.Range(-1f, 1f) * shakeAmount.y,
                    UnityEngine.Random.Range(-1f, 1f) * shakeAmount.z) * left;
                transform.position = transform.position + shakeOffset;
                break;
            case Kind.Value:
                float value = fromValue + (toValue - fromValue) * k;
                foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
                    Engine.Call(b, onUpdate, (int)Math.Round(value));
                break;
        }
        if (k >= 1f)
            Destroy(this);
    }
}
