// Stand-in for the store's rate-us dialog: its interface.
namespace TabTale
{
    public interface IRateUsService
    {
        void DialogResultEvent(RateUsDialogResult result, bool neverShow);
    }
}
