/*
 * Command that creates one tiled tutorial for each comma-separated entry of the level's
 * tutorialString and adds them to the tutorial list.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using TorreDor.mapEditor;

namespace TorreDor {

	public class InitTutorials: Command {
		[Inject]
		public ITutorialList tutorials { get; set; }

		[Inject]
		public IEditableMapData map { get; set; }

		[Inject]
		public ILevel currentLevelConfig { get; set; }

		[Inject]
		public MoveTutorialStepDelegate moveStepDelegate { get; set; }

		public override void Execute() {
			var levelTutorials = new List<ITutorial>();
			// A null string adds nothing; otherwise, e.g., two comma-separated names yield two
			// tutorials, each given the map items and the step delegate.
			if(currentLevelConfig.tutorialString != null) {
				foreach(var str in currentLevelConfig.tutorialString.Split(',')) {
					var tut = new TiledTutorial(TiledTutorial.ToTiledType(str), map.GetItemList(), moveStepDelegate);
					levelTutorials.Add(tut);
				}
			}

			tutorials.AddRange(levelTutorials);
		}
	}
}
