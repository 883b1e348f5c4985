using TabTale;
using UnityEngine;

/// <summary>
/// The player's hero: it cheats from the safe zone by holding on a student.
/// </summary>
public class Hero : GameView
{
    public GameObject startMarker;
    public Transform visual;
    public GameObject defaultHero;
    public Animator heroAnimator;
    public Animator outfitAnimator;
}
