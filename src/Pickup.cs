using UnityEngine;

/// <summary>
/// A power-up lying at a seat, to be taken.
/// </summary>
public class Pickup : MonoBehaviour
{
}
