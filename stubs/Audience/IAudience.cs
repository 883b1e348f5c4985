// Stand-in for the publishing SDK's audience (age) service interface.
namespace TabTale
{
    public interface IAudience
    {
        void SetBirthYear(int year);
    }
}
