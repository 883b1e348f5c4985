/*
 * Serializable data pairing a costume Animator with two behaviour flags.
 */
using System;
using UnityEngine;

[Serializable]
public class Costume
{
    public Animator animator;
    public bool replacesHero;
    public bool hasAllAnimations;
}
