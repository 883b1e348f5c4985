using strange.extensions.context.impl;
using UnityEngine;

/// <summary>
/// Held by the first scene: creates the game's context, which lives for the whole run.
/// </summary>
public class GameContextView : ContextView
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        context = new GameContext(this);
    }
}
