using UnityEngine;
using TabTale;

/// <summary>
/// The revive screen, offered after a catch, a time-out or an unmet objective.
/// </summary>
public class ModalPopupRevive : GameView
{
    public enum ReasonForRevive
    {
        CAUGHT,
        LEVEL_TIME_OUT,
        OBJECTIVE_FAILED,
        UNDEFINED
    }
}
