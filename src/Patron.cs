using TabTale;

/// <summary>
/// A student at a seat of the level.
/// </summary>
public class Patron : GameView
{
}
