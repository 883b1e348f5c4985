// Stand-in for the platform's game service (achievements): its interface.
namespace TabTale
{
    public interface ISocialService
    {
        void Init();
        void ReportProgress(string achievementId, int percent);
    }
}
