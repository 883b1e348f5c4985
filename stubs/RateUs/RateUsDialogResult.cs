// Stand-in for the store's rate-us dialog: how the player left it.
namespace TabTale
{
    public enum RateUsDialogResult
    {
        Close,
        Later,
        Rate
    }
}
