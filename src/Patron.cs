using TabTale;
using UnityEngine;

/// <summary>
/// A student at a seat of the level.
/// </summary>
public class Patron : GameView
{
    public Seat seat;
    public PatronConfigData config;
    public PatronData data = new PatronData();
    public Transform visual;
    public Transform checkMark;
    public Transform xMark;
    public Transform redGlowWhenLeaving;
    public float turnDelay;
}
