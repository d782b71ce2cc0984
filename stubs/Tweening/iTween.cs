// Stand-in for the iTween library: Hash and MoveTo with the keys that SettingsButton passes,
// written from those calls and run by the shared tween core on scaled time.
using System;
using System.Collections;
using TweenCore;
using UnityEngine;

public class iTween
{
    public enum EaseType { easeOutCubic, easeInCubic }

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    /// <summary>
    /// Moves to x and y (those given) over time, in local space with islocal; at the end the
    /// method named oncomplete is called on oncompletetarget's scripts (the moved object's by
    /// default) with oncompleteparams.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        bool local = args["islocal"] is bool b && b;
        Vector3 from = Vector3.zero, to = Vector3.zero;
        var tween = new ValueTween
        {
            owner = target,
            duration = args["time"] is float time ? time : 1f,
            ease = args["easetype"] is EaseType type && type == EaseType.easeInCubic ? Ease.InCubic : Ease.OutCubic,
            begin = () =>
            {
                from = local ? t.localPosition : t.position;
                to = new Vector3(args["x"] is float x ? x : from.x, args["y"] is float y ? y : from.y, from.z);
            },
            apply = r =>
            {
                if (local)
                {
                    t.localPosition = Vector3.Lerp(from, to, r);
                }
                else
                {
                    t.position = Vector3.Lerp(from, to, r);
                }
            },
        };
        if (args["oncomplete"] is string method)
        {
            GameObject receiver = args["oncompletetarget"] as GameObject ?? target;
            object[] parameters = args.ContainsKey("oncompleteparams") ? new[] { args["oncompleteparams"] } : new object[0];
            tween.onComplete = () =>
            {
                foreach (MonoBehaviour script in receiver.GetComponents<MonoBehaviour>())
                {
                    Host.Send(script, method, parameters);
                }
            };
        }
        TweenRunner.Add(tween);
    }
}
