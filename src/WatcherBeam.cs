using System.Collections.Generic;
using TabTale;
using UnityEngine;

/// <summary>
/// The watcher's beam, sweeping the class for an exposed hero.
/// </summary>
public class WatcherBeam : GameView
{
    public Vector3 originalPosition;
    public List<WatcherBeamDescription> beams = new List<WatcherBeamDescription>();
    public List<WatcherBeamDescription> alertBeams = new List<WatcherBeamDescription>();
}
