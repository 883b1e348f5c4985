/*
 * Scales its game object up from zero, pulses it between 0.9 and 1.2, and then shrinks it back to
 * zero. A delegate that Update calls each frame drives all of this. StartPulse, StopPulse and
 * KillPulse only change which step methods are subscribed to that delegate. FadeIn hands over to
 * Pulse once it reaches full size, and FadeOut unsubscribes itself and deactivates the object when
 * it reaches zero. Each step takes its time slice from GetScaleAmount and writes currentScale as a
 * uniform localScale.
 */
using UnityEngine;

public class Pulsar : MonoBehaviour
{
    /// <summary>
    /// Uniform scale written to the transform. It starts at 0, so the first FadeIn grows from
    /// nothing, and each fade continues from wherever the previous step left it.
    /// </summary>
    private float currentScale;
    private bool unscaledTime;
    public bool active;
		
    private Updater updater;
    private float scaleDownLimit = 0.9f;
    private float scaleUpLimit = 1.2f;
    public float fadeFactor = 10f;

    /// <summary>
    /// Kept between pulses, so a new pulse resumes in the direction the previous one was moving.
    /// </summary>
    private bool directionUp = true;

    Vector3 startScale = Vector3.one;

    void Start ()
    {
        // Empty keeps updater non-null after every other step has been removed, so the call in
        // Update never invokes a null delegate.
        updater += Empty;
        active = false;
    }

    void Update ()
    {
        updater();
    }

    private void Empty()
    {

    }

    /// <summary>
    /// Removing before adding keeps FadeIn subscribed at most once, even if called repeatedly.
    /// A shrink still in progress is dropped, so it does not work against the grow.
    /// </summary>
    public void StartPulse( bool unscaledTime = false )
    {
        
        active = true;
        this.unscaledTime = unscaledTime;
        gameObject.SetActive( true );
        updater -= FadeOut;
        updater -= FadeIn;
        updater += FadeIn;
    }

    /// <summary>
    /// Pulse and a grow still in progress are dropped first so neither changes the scale in the
    /// same frame as the shrink.
    /// </summary>
    public void StopPulse()
    {
        updater -= Pulse;
        updater -= FadeIn;
        updater -= FadeOut;
        updater += FadeOut;
    }

    float GetScaleAmount()
    {
        float amount = 0.0f;

        // In scaled mode a zero timeScale returns 0, which freezes every step while the game is
        // paused. Unscaled mode keeps animating.
        if ( unscaledTime )
        {
            amount = Time.unscaledDeltaTime;
        }
        else
        {
            if ( Time.timeScale != 0 )
            {
                amount = Time.deltaTime;
            }
            else
            {
                amount = 0;
            }
        }
		
        return amount;
    }

    void Pulse()
    {
        float scale = GetScaleAmount();
        if ( scale > 0 )
        {
            // Pulse runs at a third of real time, so the 0.3 span between the two limits takes
            // about 0.9 seconds in each direction.
            scale /= 3;
        }

        if ( directionUp )
        {
            currentScale += scale;
        }
        else
        {
            currentScale -= scale;
        }

        if ( currentScale > scaleUpLimit )
        {
            directionUp = false;
        }
        else if ( currentScale < scaleDownLimit )
        {
            directionUp = true;
        }

        // Frames that overshoot a limit are not written, so the visible scale stays within 0.9 to
        // 1.2 while the flag above turns the motion back.
        if ( currentScale <= scaleUpLimit && currentScale >= scaleDownLimit )
        {
            Vector3 newScale = new Vector3( currentScale, currentScale, currentScale );
            gameObject.transform.localScale = newScale;
        }
        // Scale can only pass 1.3 through one very large time step; in that case the cycle
        // restarts at the lower limit.
        if ( currentScale > scaleUpLimit + 0.1f )
        {
            currentScale = scaleDownLimit;
        }
    }

    void FadeIn()
    {
        float scale = GetScaleAmount();
        // With fadeFactor 10, a fade covers 0 to 1 in 0.1 seconds. For example, a 0.0167 s frame
        // adds 0.167.
        currentScale += fadeFactor * scale;
        if ( currentScale >= 1f )
        {
            // Clamps the scale to 1 and swaps FadeIn for Pulse. Removing Pulse before adding it
            // prevents a double subscription.
            updater -= FadeIn;
            currentScale = 1f;
            updater -= Pulse;
            updater += Pulse;

        }
        Vector3 newScale = new Vector3( currentScale, currentScale, currentScale );
        gameObject.transform.localScale = newScale;
    }

    void FadeOut()
    {
        float scale = GetScaleAmount();
        currentScale -= fadeFactor * scale;
        if ( currentScale <= 0f )
        {
            updater -= FadeOut;
            currentScale = 0f;
            active = false;
        }
        Vector3 newScale = new Vector3( currentScale, currentScale, currentScale );
        gameObject.transform.localScale = newScale;
        // Deactivating the object stops Unity from calling Update on it until StartPulse
        // reactivates it.
        if ( currentScale == 0 )
        {
            gameObject.SetActive( false );
        }
    }

    public void KillPulse()
    {
        // Drops every step at once and zeroes the scale without a fade. The object itself stays
        // active.
        updater -= Pulse;
        updater -= FadeOut;
        updater -= FadeIn;
        currentScale = 0f;
        gameObject.transform.localScale = new Vector3( 0f, 0f, 0f );
        active = false;
    }
	
    private delegate void Updater();
}
