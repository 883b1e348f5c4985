/*
 * Command that loads the Game scene when executed, replacing the currently loaded scene.
 */
using strange.extensions.command.impl;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace TabTale
{
	public class MatchStartedCommand : Command
	{
		[Inject]
		public MatchStateData matchDataParam { get; set; }

		public override void Execute()
		{
            Application.LoadLevel("Game");
		}
	}
}
