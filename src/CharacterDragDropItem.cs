/*
 * Makes a pet draggable and decides where it goes when released. While it is dragged, its draw
 * order follows its height after a short delay. On release it asks the grid whether it is inside,
 * which column is below and which free cell is nearest, then stacks, drops or walks. setPostion
 * records the target and registers the pet on the cell, and Update eases the pet there while its
 * state is drop or walk.
 */
using System.Collections;
using System.Collections.Generic;
using TorreDor;

using UnityEngine;

public class CharacterDragDropItem : UIDragDropItem
{
	public AStartGrid grid;

	[HideInInspector]
	public CharacterBase character;

	[HideInInspector]
	public AStartIndex locationIndex;

	[HideInInspector]
	public float height;
	[HideInInspector]
	public float width;

	[HideInInspector]
	public bool isUpdateSortingLayer = true;

	Vector3 targetPosition;

	void Awake ()
	{
		height = CharacterConstants.BIG_CHARACTER_HEIGHT;
		width = CharacterConstants.BIG_CHARACTER_WIDTH;
		character = transform.GetComponentInChildren<CharacterBase> ();

	}

	// Use this for initialization
	void Start ()
	{
		base.Start ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Lerp covers a fixed share of the remaining gap each frame (about 6.7% at 60 fps for
		// drop, a third of that for walk), so the pet never lands exactly. Arrival is judged by
		// the y gap at 0.1 (and for walk the x gap too), after which no branch moves the pet.
		if (character.GetState () == CharacterConstants.STATE_DROP) {
			if (Mathf.Abs (targetPosition.y - this.transform.localPosition.y) <= 0.1f) {
				character.SetState (CharacterConstants.STATE_IDLE);
			}
			transform.localPosition = Vector3.Lerp (transform.localPosition, targetPosition, Time.deltaTime * CharacterConstants.DROP_SPEED);
		} else {
			if (character.GetState () == CharacterConstants.STATE_WALK) {
				if (Mathf.Abs (targetPosition.y - this.transform.localPosition.y) <= 0.1f && Mathf.Abs (targetPosition.x - this.transform.localPosition.x) <= 0.1f) {
					character.SetState (CharacterConstants.STATE_IDLE);
				}
				//角色动态排序
				character.SetSortingOrderInLay (grid.CaculateSortingOrderInLayer (this.transform.localPosition.y));
				transform.localPosition = Vector3.Lerp (transform.localPosition, targetPosition, Time.deltaTime * CharacterConstants.DROP_SPEED / 3f);
			}
		}
	}

	public override void StartDragging ()
	{
		MypageView mypageView = base.GetComponentInParent<MypageView> ();
		isUpdateSortingLayer = true;
	}

	protected override void OnDragDropMove (Vector2 delta)
	{
		base.OnDragDropMove (delta);
		// 目标楼层跟随有动画，有延迟
		if (isUpdateSortingLayer) {
			StartCoroutine (updateCharacterSortingLayer ());
		}
	}


	IEnumerator updateCharacterSortingLayer ()
	{
		// The flag is rechecked after the wait because the pet may have been released in the
		// meantime.
		yield return new WaitForSeconds (0.3f);
		if (isUpdateSortingLayer) {
			CharacterDragDropItem curCharacterItem = this.GetComponent<CharacterDragDropItem> ();
			character.SetSortingOrderInLay (grid.CaculateSortingOrderInLayer (curCharacterItem.transform.localPosition.y));
		}
	}

	protected override void OnDragDropRelease (GameObject surface)
	{
		StopCoroutine (updateCharacterSortingLayer ());
		isUpdateSortingLayer = false;
		CharacterDragDropItem curCharacterItem = this.GetComponent<CharacterDragDropItem> ();

		if (curCharacterItem) {
			// Inside the grid, a pet over an occupied column stacks only if its y is within 20 of
			// the stack spot, which is the top pet's y plus height. With the top pet at 100 the
			// spot is 300, so a release at 310 stacks and one at 330 walks to the nearest free
			// cell.
			bool isInGrid = grid.isInGrid (curCharacterItem.transform.localPosition);
			AStartIndex dropTargetItem = grid.getNearestDropNode (curCharacterItem.transform.localPosition, true, CharacterConstants.DROP_LIMIT_RADIUS);
			if (isInGrid) {
				if (dropTargetItem) {
					if (dropTargetItem.isBlock) {
						CharacterDragDropItem topCharacter = dropTargetItem.getTopCharacter ();
						if (Mathf.Abs (curCharacterItem.transform.localPosition.y - (topCharacter.transform.localPosition.y + height)) <= Mathf.Abs (CharacterConstants.PILE_UP_DISTANCE)) {
							character.SetState (CharacterConstants.STATE_DROP);
							topCharacter.character.SetState (CharacterConstants.STATE_CLAMP);
							setPostion (dropTargetItem, true);
						} else {
							AStartIndex walkToIndex = grid.getNearestNode (curCharacterItem.transform.localPosition, false);
							character.SetState (CharacterConstants.STATE_WALK);
							setPostion (walkToIndex, true);
						}
					} else {
						AStartIndex walkToIndex = grid.getNearestNode (curCharacterItem.transform.localPosition, false);
						character.SetState (CharacterConstants.STATE_WALK);
						setPostion (walkToIndex, true);
					}
				} else {
					AStartIndex walkToIndex = grid.getNearestNode (curCharacterItem.transform.localPosition, false);
					character.SetState (CharacterConstants.STATE_WALK);
					setPostion (walkToIndex, true);
				}
			} else {
				// 中断处理，落到判定区域内
				if (dropTargetItem) {
					// Outside the grid, only a column node at or below the pet is dropped onto. A
					// pet hanging more than 20 under the stack spot falls to the nearest free cell
					// instead, and a node above the pet sends it walking.
					if (dropTargetItem.transform.localPosition.y <= curCharacterItem.transform.localPosition.y) {
						Vector3 targetPositiontemp = dropTargetItem.transform.localPosition;
						if (dropTargetItem.isBlock) {
							CharacterDragDropItem topCharacter = dropTargetItem.getTopCharacter ();
							if (curCharacterItem.transform.localPosition.y - (topCharacter.transform.localPosition.y + height) >= CharacterConstants.PILE_UP_DISTANCE) {
								character.SetState (CharacterConstants.STATE_DROP);
								topCharacter.character.SetState (CharacterConstants.STATE_CLAMP);
								setPostion (dropTargetItem, true);
							} else {
								AStartIndex walkToIndex = grid.getNearestNode (curCharacterItem.transform.localPosition, false);
								character.SetState (CharacterConstants.STATE_DROP);
								setPostion (walkToIndex, true);
							}
						} else {
							character.SetState (CharacterConstants.STATE_DROP);
							setPostion (dropTargetItem, true);
						}

					} else {
						AStartIndex walkToIndex = grid.getNearestNode (curCharacterItem.transform.localPosition, false);
						character.SetState (CharacterConstants.STATE_WALK);
						setPostion (walkToIndex, true);
					}

				} else {
					AStartIndex walkToIndex = grid.getNearestNode (curCharacterItem.transform.localPosition, false);
					character.SetState (CharacterConstants.STATE_WALK);
					setPostion (walkToIndex, true);
				}
			}
		}
		base.OnDragDropRelease (surface);
	}


	public void setPostion (AStartIndex posIndex, bool lerp)
	{
		// The spot and draw order are worked out before addCharacter, because afterwards this pet
		// itself would be the top of the cell. On an occupied cell the pet sits one height above
		// the top pet, which switches to the clamp state.
		if (posIndex.isBlock) {
			//有角色顶起来
			CharacterDragDropItem topCharacter = posIndex.getTopCharacter ();
			targetPosition = new Vector3 (posIndex.transform.localPosition.x, topCharacter.transform.localPosition.y + height, this.transform.localPosition.z);

			topCharacter.character.SetState (CharacterConstants.STATE_CLAMP);
		} else {
			targetPosition = new Vector3 (posIndex.transform.localPosition.x, posIndex.transform.localPosition.y, this.transform.localPosition.z);

		}
		setSortingLayer (posIndex);
		posIndex.addCharacter (this);

		// With lerp false the pet snaps at once. With lerp true, Update moves it only while its
		// state is drop or walk.
		if (!lerp) {
			this.transform.localPosition = targetPosition;
		}
	}


	public void setSortingLayer (AStartIndex posIndex)
	{
		// A stacked pet draws one above the pet beneath it, so a stack of three on a row order of
		// 12 uses 12, 13 and 14.
		if (posIndex.isBlock) {
			CharacterDragDropItem topCharacter = posIndex.getTopCharacter ();
			character.SetSortingOrderInLay (topCharacter.character.GetSortingOrderInLayer () + 1);
		} else {
			character.SetSortingOrderInLay (grid.CaculateSortingOrderInLayer (posIndex.transform.localPosition.y));
		}
	}
}
