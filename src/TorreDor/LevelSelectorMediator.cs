/*
 * Turns typed number keys into a level choice. On registration it gives the view the keys to
 * report and listens for them. Digits collect in a buffer. Escape clears the buffer, while Enter
 * or a third digit parses it, selects that level in the editor, sets the current level index and
 * dispatches "!StartLevel". OnRemove unsubscribes the handler.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Alsanor.Strange;
using Alsanor.Strange.Mediators;

namespace TorreDor {
	public class LevelSelectorMediator : Mediator<ILevelSelectorView> {
		[Inject] public ILevelEditor editor { get; set; }
		[Inject] public ILevelList levels { get; set; }
		[Inject] public ManagedViewEventSignal managedViewEvent { get; set; }

		IList<KeyCode> _levelKeys = new List<KeyCode> ();

		public override void OnRegister() {
			view.levelKeys = new HashSet<KeyCode> {
				KeyCode.Alpha0,
				KeyCode.Alpha1,
				KeyCode.Alpha2,
				KeyCode.Alpha3,
				KeyCode.Alpha4,
				KeyCode.Alpha5,
				KeyCode.Alpha6,
				KeyCode.Alpha7,
				KeyCode.Alpha8,
				KeyCode.Alpha9,
				KeyCode.Escape,
				KeyCode.Return,
				KeyCode.KeypadEnter
			};

			view.onLevelKey += OnLevelKey;

			base.OnRegister ();
		}

		public override void OnRemove() {
			view.onLevelKey -= OnLevelKey;

			base.OnRemove ();
		}

		void OnLevelKey (KeyCode key) {
			switch (key) {
			case KeyCode.Escape:
				ResetLevelKeys ();
				break;
			case KeyCode.Return:
			case KeyCode.KeypadEnter:
				ParseLevelKeys ();
				break;
			default:
				AddLevelKey(key);
				break;
			}
		}

		void AddLevelKey (KeyCode key) {
			_levelKeys.Add(key);

			// A third digit ends entry at once, so at most three keys are parsed.
			if (_levelKeys.Count == 3) {
				ParseLevelKeys ();
			}
		}

		void ParseLevelKeys () {
			int number = 0;

			for (int i = 0; i < _levelKeys.Count; i++) {
				number *= 10;

				KeyCode key = _levelKeys [i];

				// The key's offset from Alpha0 gives its digit, so keys 4 then 2 build 42.
				number += (int) key - (int) KeyCode.Alpha0;
			}

			ResetLevelKeys ();

			// Caps at the list size, then makes the index zero-based: 12 with 5 levels gives index
			// 4, and 0 or an empty buffer gives index 0.
			int levelIndex = Math.Min (levels.levels.Count, number) - 1;
			levelIndex = Math.Max (0, levelIndex);

			editor.selectedIndex = levelIndex;

			var editorLevel = levels.levels [levelIndex];

			levels.currentLevelIndex = editorLevel.levelNum - 1;

			managedViewEvent.Dispatch ("!StartLevel");
		}

		void ResetLevelKeys () {
			_levelKeys.Clear ();
		}
	}
}
