// Plain stand-in for the publishing SDK's audience service: it records the birth year it is told.
namespace TabTale
{
    public class Audience : IAudience
    {
        public int birthYear;

        public void SetBirthYear(int year)
        {
            birthYear = year;
        }
    }
}
