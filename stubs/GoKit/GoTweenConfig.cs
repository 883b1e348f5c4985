// Stand-in for the GoKit tween library's tween config: the properties to tween, the ease and the end's handler.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
    internal readonly List<ScaleTweenProperty> properties = new List<ScaleTweenProperty>();
    internal GoEaseType easeType = GoEaseType.Linear;
    internal Action<AbstractGoTween> onCompleteHandler;

    public GoTweenConfig clearProperties()
    {
        properties.Clear();
        return this;
    }

    public GoTweenConfig scale(float endValue, bool isRelative = false)
    {
        return scale(new Vector3(endValue, endValue, endValue), isRelative);
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        properties.Add(new ScaleTweenProperty(endValue, isRelative));
        return this;
    }

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        properties.Add(new ScaleTweenProperty(endValue, isRelative) { isPosition = true });
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }
}

// A tween of a transform's localScale, or its position, to an end value (added to the start when relative).
internal class ScaleTweenProperty
{
    public readonly Vector3 endValue;
    public readonly bool isRelative;
    public bool isPosition;

    public ScaleTweenProperty(Vector3 endValue, bool isRelative)
    {
        this.endValue = endValue;
        this.isRelative = isRelative;
    }
}
