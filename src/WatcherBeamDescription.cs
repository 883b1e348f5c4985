/*
 * Pairs a watcher beam config with a weight defaulting to 1.
 */
using UnityEngine;

public class WatcherBeamDescription {

	public WatcherBeamConfigData config;
	public float weight = 1f;
}
