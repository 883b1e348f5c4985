using UnityEngine;

/// <summary>
/// The hero's meal bar.
/// </summary>
public class FeedBar : MonoBehaviour
{
}
