/// <summary>
/// A callback that takes no arguments and returns a bool.
/// </summary>
public delegate bool BoolDelegate();
