/*
 * Drives the level list view from the level list model and the editor's selectedIndex. ShowList
 * rebuilds the view after every change, renumbering levels and restoring the highlight. A first
 * click on a row selects it, and a second click on the same row starts that level. The new,
 * delete, move and go-to handlers change the model or the selection and then redraw.
 * OnCustomTrigger runs a batch objective update over every level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {
	using System; 
	using System.Collections.Generic;

	public class LevelListMediator : ManagedMediator <ILevelListView> {
		[Inject] public ILevelList levels                { get; set; }
		[Inject] public ILevelEditor editor              { get; set; }
		[Inject] public AddNewLevelSignal addNewLevel    { get; set; }
		[Inject] public CloneLevelSignal cloneLevel      { get; set; }
		[Inject] public WriteLevelsToDiskSignal writeLevelsToDisk { get; set; }
		[Inject] public EditorModeChangedSignal levelEditorStart { get; set; }
        [Inject] public ISettings settings          { get; set; }
        [Inject] public IGameConfig gameConfig      { get; set; }
        [Inject] public IColors colors              { get; set; }

		protected override void WireUp () {
			view.onSelected     += OnSelected;
			view.onDelete       += OnDelete;
			view.onNew          += OnNew;
			view.onUp           += OnUp;
			view.onDown         += OnDown;
            view.onTriggerLevelAction += OnCustomTrigger;
			view.onGoTo         += OnGoto;
		}

		protected override void TearDown () {
			view.onSelected     -= OnSelected;
			view.onDelete       -= OnDelete;
			view.onNew          -= OnNew;
			view.onUp           -= OnUp;
			view.onDown         -= OnDown;
            view.onTriggerLevelAction -= OnCustomTrigger;
			view.onGoTo         -= OnGoto;
		}

		public override void RefreshView () {
			ShowList();
		}

		/// <summary>
		/// Applies UpdateExplicitObjective to every level for five item types; the two strings in
		/// each call are passed as written, and only BackgroundField gets true.
		/// </summary>
		void OnCustomTrigger () {

			// code updates can be put here
			var tmplvls = levels.levels;

			foreach(ILevel l in tmplvls) {
				UpdateItemObjectiveSettings.UpdateExplicitObjective(l, ItemTypeId.Layered, "items", "=", false);
				UpdateItemObjectiveSettings.UpdateExplicitObjective(l, ItemTypeId.Caged, "covers", "#", false);
				UpdateItemObjectiveSettings.UpdateExplicitObjective(l, ItemTypeId.Tape, "covers", "J", false);
				UpdateItemObjectiveSettings.UpdateExplicitObjective(l, ItemTypeId.Creator, "fields", "C", false);
				UpdateItemObjectiveSettings.UpdateExplicitObjective(l, ItemTypeId.BackgroundField, "fields", "X", true);
            }

			Log.Info(tmplvls.Count + " Levels got Updated !");
        }
		
		void ShowList () {
			view.CleanUp();
			var list = levels.levels;
			// Keeps the selection inside the list; an empty list gives -1, which skips the
			// highlight below.
			editor.selectedIndex = Math.Min(list.Count - 1, editor.selectedIndex);
			for(int i = 0, l = list.Count; i < l; i++) {
				var level = list[i];
				// Levels numbered 1000 or more keep their number, and the others are renumbered by
				// position, so [5, 1001, 7] becomes [1, 1001, 3].
				if(level.levelNum < 1000) {
					level.levelNum = i+1;
				}
			}
			view.AddItemLoop(list);
			if(editor.selectedIndex >= 0) {
				view.SetSelectedItem(editor.selectedIndex, true);
			}
		}

		void OnSelected (int index) {
			// Clicking the row already selected starts it; currentLevelIndex is zero-based, so
			// levelNum 12 gives 11.
			if(index == editor.selectedIndex) {
				
				var lvl = levels.levels[index];
				levels.currentLevelIndex = lvl.levelNum - 1;

                managedViewEvent.Dispatch("!StartLevel");
				
			} else {
				// The old highlight is cleared first, then the new row is marked.
				if (editor.selectedIndex >= 0) {
					view.SetSelectedItem(editor.selectedIndex, false);
				}
				editor.selectedIndex = index;
				view.SetSelectedItem(editor.selectedIndex, true);
			}
		}

		void OnDelete () {
			levels.Delete(editor.selectedIndex);
			ShowList();
		}

		/// <summary>
		/// Gives SetLevel a fresh level numbered one after the selected level; ShowList then
		/// renumbers levels under 1000 by list position.
		/// </summary>
		void OnNew () {
            var currentLevel = editor.selectedIndex >= 0 ? levels.levels[editor.selectedIndex] : null;
            var level = new Level(settings, gameConfig, colors);
            level.id = CreateNewLevelId();
            level.levelNum = currentLevel != null ? currentLevel.levelNum + 1 : 1;
            levels.SetLevel(level);
            var index = levels.levels.IndexOf(level);
			ShowList();
		}

		/// <summary>
		/// Draws GUIDs in "N" format (32 hex digits, no hyphens) until one differs from every
		/// existing level id.
		/// </summary>
		protected string CreateNewLevelId () {
			var levels = this.levels.levels;

			var ids = new List<string>(); 
			for (int i = 0, l = levels.Count; i < l; i++) {
				var t = levels[i];
				ids.Add(t.id);
			}

			string id = "";
			do {
				id = Guid.NewGuid().ToString("N");
			} while(ids.Contains(id));

			return id;
		}

		void OnUp () {
			MoveLevel(-1);
		}

		void OnDown () {
			MoveLevel(1);
		}

		/// <summary>
		/// MoveBy returns the moved level's new position, so the selection follows the level.
		/// </summary>
		void MoveLevel (int dir) {
			editor.selectedIndex = levels.MoveBy(editor.selectedIndex, dir);
			ShowList();
		}

        /// <summary>
        /// Level numbers of 10 or less are ignored; otherwise the first level with that number is
        /// highlighted and selected.
        /// </summary>
        void OnGoto(int level) {
            if (level <= 10) {
                return;
            }
            int index = -1;
            
            for (int i = 0; i < levels.levels.Count; i++) {
                if (levels.levels[i].levelNum == level) {
                    index = i;
                    break;
                }
            }
        
            if (index >= 0 && index < levels.levels.Count) {
                view.SetSelectedItem(index, true);
                editor.selectedIndex = index;
            }
        }

	}
}
