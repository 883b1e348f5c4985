/*
 * Fills the shared table of objective texts, one per game mode, when this object starts.
 */
using TabTale;
using UnityEngine.SocialPlatforms;
using UnityEngine;

public class LoadingDefinitions : MonoBehaviour
{
    
    private void Start()
    {
        // Filling only an empty table keeps a later Start, such as a reload of this scene, from
        // adding the same modes again.
        if(GameDefinitions.objectives.Count == 0)
        {
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.BASIC, "Get at least a B!");
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.ANGER_MANAGEMENT, "Don’t anger anyone");
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.BELLY_RUMBLE, "Don’t stop cheating!");
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.FIRST_TO_FINISH, "Don't let anyone leave!");
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.NOWHERE_TO_RUN, "No sitting back down!");
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.RIOT, "Make all students angry!");
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.EVENT_MODE, "Cheat cheat cheat!");
        }
    }

	// Update is called once per frame
	void Update () {
		
	}
}
