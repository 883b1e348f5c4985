/*
 * Parameterless signals announcing the start of the scene-loading sequence and the load of its
 * last additive scene.
 */
using strange.extensions.signal.impl;

public class StartScenesSequenceLoading : Signal { }

public class LastAdditiveSceneLoaded : Signal { }
