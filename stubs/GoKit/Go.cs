// Stand-in for the GoKit tween library's entry point: Go.to starts a tween that a hidden behaviour runs each frame.
using System.Collections.Generic;
using UnityEngine;

public static class Go
{
    private static readonly List<GoTween> tweens = new List<GoTween>();
    private static GoKitDriver driver;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        if (!driver)
        {
            tweens.Clear();
            GameObject go = new GameObject("GoKit");
            Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<GoKitDriver>();
        }
        GoTween tween = new GoTween(target, duration, config);
        tweens.Add(tween);
        return tween;
    }

    internal static void Update(float deltaTime)
    {
        foreach (GoTween tween in tweens.ToArray())
        {
            tween.Update(deltaTime);
            if (tween.isComplete)
            {
                tweens.Remove(tween);
            }
        }
    }
}

// The hidden behaviour that advances the tweens by the scaled frame time.
internal class GoKitDriver : MonoBehaviour
{
    private void Update()
    {
        Go.Update(Time.deltaTime);
    }
}
