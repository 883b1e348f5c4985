// Stand-in for the GoKit tween library's tween base class.
public enum GoTweenState
{
    Running,
    Complete
}

public abstract class AbstractGoTween
{
    public GoTweenState state { get; protected set; }

    public bool isComplete
    {
        get { return state == GoTweenState.Complete; }
    }
}
