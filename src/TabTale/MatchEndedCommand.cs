/*
 * Command that loads the Map scene, replacing the current one, when executed.
 */
using UnityEngine;
using strange.extensions.command.impl;

namespace TabTale
{
	public class MatchEndedCommand : Command
	{
      
		public override void Execute()
		{
            Application.LoadLevel("Map");
		}
	}
}
