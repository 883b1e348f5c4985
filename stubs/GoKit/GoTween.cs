// Stand-in for the GoKit tween library's tween: it moves its target's values from start to end over its duration.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only position and local scale are driven, chosen per property by isPosition; GoKit has a
/// separate property class for each kind of value and supports delays, loops and timeScale, none of
/// which this tween applies.
/// </summary>
public class GoTween : AbstractGoTween
{
    private readonly Transform transform;
    private readonly float duration;
    private readonly GoEaseType easeType;
    private readonly List<ScaleTweenProperty> properties;
    private readonly System.Action<AbstractGoTween> onComplete;
    private readonly List<Vector3> starts = new List<Vector3>();
    private readonly List<Vector3> ends = new List<Vector3>();
    private float elapsed;
    private bool started;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        transform = target is GameObject go ? go.transform : ((Component)target).transform;
        this.duration = duration;
        easeType = config.easeType;
        properties = new List<ScaleTweenProperty>(config.properties);
        onComplete = config.onCompleteHandler;
        state = GoTweenState.Running;
    }

    // The start values are read on the first update, as GoKit does.
    internal void Update(float deltaTime)
    {
        if (!transform)
        {
            state = GoTweenState.Complete;
            return;
        }
        if (!started)
        {
            started = true;
            foreach (ScaleTweenProperty p in properties)
            {
                Vector3 start = p.isPosition ? transform.position : transform.localScale;
                starts.Add(start);
                ends.Add(p.isRelative ? start + p.endValue : p.endValue);
            }
        }
        elapsed += deltaTime;
        bool done = elapsed >= duration;
        float t = done ? 1f : GoEasing.Ease(easeType, elapsed / duration);
        for (int i = 0; i < properties.Count; i++)
        {
            Vector3 value = done ? ends[i] : Vector3.LerpUnclamped(starts[i], ends[i], t);
            if (properties[i].isPosition)
            {
                transform.position = value;
            }
            else
            {
                transform.localScale = value;
            }
        }
        if (done)
        {
            state = GoTweenState.Complete;
            if (onComplete != null)
            {
                onComplete(this);
            }
        }
    }
}
