using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A power-up lying at a seat, to be taken: the player taps it.
/// </summary>
public class Pickup : MonoBehaviour, IPointerClickHandler
{
    public Seat seat;

    public void OnPointerClick(PointerEventData eventData)
    {
        Game.game.powerupManager.Take(this);
    }
}
