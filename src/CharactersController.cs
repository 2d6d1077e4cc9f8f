/*
 * Places every pet under this object on the grid at startup, either at saved cells or at random,
 * after emptying all cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharactersController : MonoBehaviour
{
	[HideInInspector]
	public CharacterDragDropItem[] characterDragItems;

	public AStartGrid grid;
	

	void Awake ()
	{
		characterDragItems = GetComponentsInChildren<CharacterDragDropItem> ();

	}


	// Use this for initialization
	void Start ()
	{
		characterDragItems = GetComponentsInChildren<CharacterDragDropItem> ();
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void initCharacters (Dictionary<string, string> locations)
	{
		//重置格子
		grid.Clear ();

		if (characterDragItems != null) {
			for (int n = 0; n < characterDragItems.Length; n++) {
				CharacterDragDropItem item = characterDragItems [n];

				AStartIndex index = null;

				if (locations.Count > 0) {

					if (locations.ContainsKey (item.name)) {
						// Saved locations map a pet's object name to "i|j", so "2|3" selects the
						// node with i 2 and j 3.
						string[] szPos = locations [item.name].Split ('|');
						int i = int.Parse (szPos [0]);
						int j = int.Parse (szPos [1]);
						index = grid.getGridByIndex (i, j);
					} else {
						index = grid.getRandomIndex (true);
					}


				} else {
					index = grid.getRandomIndex (true);
				}
				// With no saved locations, random cells are rerolled while they already hold three
				// or more pets.
				if (locations.Count == 0 && index != null) {
					while (index.characters != null && index.characters.Count >= 3) {
						index = grid.getRandomIndex (true);
					}
				}

				item.character.SetState (CharacterConstants.STATE_IDLE);
				item.setPostion (index, false);

				item.character.SetSkin ("origin");

			}
		}
	}



}
