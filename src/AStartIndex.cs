/*
 * One grid cell holding a stack of pets, listed bottom to top so the last entry is the top pet.
 * addCharacter and removeCharacter keep isBlock true exactly while the list is non-empty, and they
 * keep each pet's locationIndex pointing back here. Clear drops all pets along with their
 * back-references.
 */
using System.Collections.Generic;
using UnityEngine;

public class AStartIndex : MonoBehaviour
{
	[SerializeField]
	public int i;

	[SerializeField]
	public int j;

	[SerializeField]
	public int depth;
	[SerializeField]
	public float scale = 1.0f;

	[HideInInspector]
	public bool isBlock = false;

	[HideInInspector]
	public List<CharacterDragDropItem> characters;

	void Awake ()
	{
		characters = new List<CharacterDragDropItem> ();
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}


	public AStartIndex addCharacter (CharacterDragDropItem character)
	{
		characters.Add (character);
		character.locationIndex = this;
		isBlock = true;
		return this;
	}

	public AStartIndex removeCharacter (CharacterDragDropItem character)
	{
		// A pet that is not in the list still has its locationIndex cleared.
		characters.Remove (character);
		character.locationIndex = null;
		if (characters.Count == 0) {
			isBlock = false;
		}
		return this;
	}

	public CharacterDragDropItem getTopCharacter ()
	{
		if (characters.Count > 0) {
			return characters [characters.Count - 1];
		}
		return null;
	}

	public void Clear ()
	{
		isBlock = false;
		if (characters != null) {
			for (int n = 0; n < characters.Count; n++) {
				characters [n].locationIndex = null;
			}
			characters.Clear ();
		}
	}

}
