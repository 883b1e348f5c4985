/*
 * Holds a patron, an animation and an injected signal, and only logs: one line when StartPulsing
 * is called and a marker on every frame.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class PulseOnce : MonoBehaviour
{
    //signals
    [Inject]
    public FeedingEnded feedingEnded{ get; set;}

    public Patron patron;
    public Animation pulseAnimation;

    bool pulsing;

    void Start ()
    {
    }

    public void StartPulsing()
    {
        Debug.Log ("<color=yellow>START PULSING</color>");
    }

    void Update ()
    {
        Debug.Log ("<color=yellow>*</color>");

    }
}
