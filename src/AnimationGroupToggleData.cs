/*
 * Serializable pairing of an animation group transform with its clip.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationGroupToggleData
{
    public Transform animationGroup;
    public AnimationClip animationClip;
}
