/*
 * Thin UI hooks: UIChangeScene loads a scene by name or build index through Unity's
 * Application.LoadLevel, and UIStartMatch hands a level config id to the injected MatchStateModel
 * to start a match.
 */
using UnityEngine;

namespace TabTale
{
    public class UIChangeScene : MonoBehaviour
    {
        [Inject]
        public MatchStateModel match { get; set; }

        public void LoadLevel(string level)
        {
            Application.LoadLevel(level);
        }

        public void LoadLevel(int levelIndex)
        {
            Application.LoadLevel(levelIndex);
        }
    }

    public class UIStartMatch : GameView
    {
        [Inject]
        public MatchStateModel matchModel { get; set; }

        public void StartMatch(string levelConfigId)
        {
            matchModel.StartMatchInLevel(levelConfigId);
        }
    }
}
