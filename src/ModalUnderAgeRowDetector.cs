using UnityEngine;

/// <summary>
/// Sits on one of the age picker's anchors and reports the row nearest to it, so the picker knows
/// which age is centred.
/// </summary>
public class ModalUnderAgeRowDetector : MonoBehaviour
{
    public enum Anchor
    {
        UP,
        CENTAR,
        DOWN
    }

    public Anchor anchor;
    public Transform rows;

    void Update()
    {
        Transform nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (Transform row in rows)
        {
            float distance = Mathf.Abs(row.position.y - transform.position.y);
            if (distance < nearestDistance)
            {
                nearest = row;
                nearestDistance = distance;
            }
        }
        if (nearest == null)
        {
            return;
        }
        switch (anchor)
        {
            case Anchor.UP:
                ModalUnderAgeScrollControl.SetUPElement = nearest.gameObject;
                break;
            case Anchor.CENTAR:
                ModalUnderAgeScrollControl.SetCENTARElement = nearest.gameObject;
                break;
            default:
                ModalUnderAgeScrollControl.SetDOWNElement = nearest.gameObject;
                break;
        }
    }
}
