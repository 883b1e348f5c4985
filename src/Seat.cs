/*
 * Holds inspector-set references for one seat: its patron, visual, hot spots, standing and sitting
 * spots, and an optional pickup.
 */
using UnityEngine;
using System.Collections.Generic;

public class Seat : MonoBehaviour
{
    public Patron patron;
    public Transform visual;

    public List<Transform> hotSpots;
    public Transform standupSpot;
    public Transform sittingSpot;

    public bool hasPickup;
    public Pickup pickup;
}
