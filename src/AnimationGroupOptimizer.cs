using UnityEngine;

/// <summary>
/// Switches a group of animations on and off.
/// </summary>
public class AnimationGroupOptimizer : MonoBehaviour
{
}
