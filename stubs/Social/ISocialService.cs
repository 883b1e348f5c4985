// Stand-in for the platform's game service (achievements and leaderboards): its interface.
namespace TabTale
{
    public interface ISocialService
    {
        bool IsAuthenticated { get; }
        void Init();
        void ReportProgress(string achievementId, int percent);
        void SetPlayerScore(string leaderboardId, long score);
    }
}
