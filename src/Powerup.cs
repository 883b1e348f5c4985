using UnityEngine;

/// <summary>
/// A power-up in play.
/// </summary>
public class Powerup : MonoBehaviour
{
    public PowerupConfigData.Type powerType;
    public PowerupConfigData config;
}
