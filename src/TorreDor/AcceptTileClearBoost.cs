/*
 * Applies the tile-clear boost to the first selected cell and queues its visuals. ProcessBoost
 * picks exactly one kind of hit for the cell by checking its cover and item components in a fixed
 * priority order. It then queues a hand projectile on the boost item and a clamp on the cell's
 * item, shows the companion and plays the boost sound. Sound components on the cell's entities are
 * moved around the hit: DelayPlaySound runs before the hit and RestorePlaySound after it. It
 * always returns true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class AcceptTileClearBoost : AcceptBoost
	{
		[Inject]public HitAllLayersSignal hitAllLayers {get;set;}
		[Inject]public IBoard board { get; set; }
		[Inject]public ShowCompanionCharacterSignal showCompanionAtPositionSignal { get; set; }
		[Inject]public SetCompanionCharacterStateSignal setCompanionCharacterStateSignal { get; set; }
		[Inject]public HitBossSignal hitBoss { get; set; }
		[Inject]public ISkillDic skillDic { get; set; }
		[Inject] public HitItemSignal hitItem { get; set; }
		
		/// <summary>
		/// Delay in seconds given to each PlaySound that DelayPlaySound rebuilds from a
		/// PlaySoundAtLayerHit component.
		/// </summary>
		float playSoundDelay = 1.2f;
		
		protected override BoostType boostType
		{
			get{ return BoostType.TileClear;}
		}
		
		/// <summary>
		/// When this is true, ProcessBoost takes this branch ahead of every other one, so a covered
		/// cell only gets a hit on all layers.
		/// </summary>
		private bool hasCoverHitStopping(int index){
			Entity item = board.GetItemAt(LayerId.Covers, index);
			if(item.HasComponent(CId.HitStopping)){
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Copies the audioId of each PlaySound at the cell into a new PlaySoundAtLayerHit
		/// component and leaves the PlaySound in place. ProcessBoost calls it last, after the hit
		/// has been dispatched.
		/// </summary>
		private void RestorePlaySound(int index){
			IList<Entity> itemList = board.GetItemsAt(index);
			for(int i=0;i<itemList.Count;i++){
				Entity item = itemList[i];
				if(item.HasComponent(CId.PlaySound)){
					PlaySound sound = item.GetComponent<PlaySound>(CId.PlaySound);
					if(sound != null){
						PlaySound newSound = item.AddComponent<PlaySound>(CId.PlaySoundAtLayerHit);
						newSound.audioId = sound.audioId;
					}
				}
			}
		}
		
		/// <summary>
		/// Does the reverse of RestorePlaySound. It removes PlaySoundAtLayerHit and adds it back as
		/// a PlaySound delayed by playSoundDelay, so a sound that waited for a layer hit plays 1.2
		/// s later instead.
		/// </summary>
		private void DelayPlaySound(int index){
			IList<Entity> itemList = board.GetItemsAt(index);
			for(int i=0;i<itemList.Count;i++){
				Entity item = itemList[i];
				if(item.HasComponent(CId.PlaySoundAtLayerHit)){
					PlaySound sound = item.GetComponent<PlaySound>(CId.PlaySoundAtLayerHit);
					item.RemoveComponent(CId.PlaySoundAtLayerHit);
					if(sound != null){
						PlaySound newSound = item.AddComponent<PlaySound>(CId.PlaySound);
						newSound.audioId = sound.audioId;
						newSound.delay = playSoundDelay;
					}
				}
			}
		}
		
		protected override bool ProcessBoost()
		{
			// Only selection 0 is read; any further selections are ignored.
			int index = boost.GetSelectionAt(0);
			
			DelayPlaySound(index);
			
			Entity item = board.GetItemAt(LayerId.Items, index);
			
			// Only one branch runs. Otherwise an Activatable item is activated, a boss or treasure
			// box takes damage, and anything else has each Hitpoints entity hit without the
			// destroy flag.
			if(hasCoverHitStopping(index)){
				hitAllLayers.Dispatch(index, false);
			}
			else if(item.HasComponent(CId.Activatable)){
				item.EnsureComponent<Activated>(CId.Activated);
			}
			else if(item.HasComponent(CId.HittableBoss) || item.HasComponent(CId.HittableTreasureBox)){
				// The damage comes from the skill dictionary entry with id 101.
				int damage = skillDic.getSkillByID(101).bossDamage;
				hitBoss.Dispatch(new int[] { index }, damage, true);
			}
			else{
				IList<Entity> allItems = board.GetItemsAt(index);
				for(int i=allItems.Count - 1; i >= 0; i--){
					Entity destroyable = allItems[i];
					if(destroyable.HasComponent(CId.Hitpoints)){
						hitItem.Dispatch(destroyable, false);
					}
				}
			}
			
			Vector3 targetProjectilePosition = board.GetScreenPos(index);
			// The boost item gets an Appear event with a hand projectile aimed at the cell's
			// screen position after 0.5 s. The cell's item gets a Clamp event after 1 s.
			ItemEvents ev = boost.item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			
			ItemEvents.Event newEvent = new ItemEvents.Event {
				id = ItemEventId.Appear
			};
			newEvent.delay = 0.5f;
			newEvent.options.Add("targetPosition", targetProjectilePosition);
			newEvent.options.Add("type", ProjectileType.Hand);
			ev.events.Add(newEvent);

			ItemEvents itemClampEvent = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			newEvent = new ItemEvents.Event () {
				id = ItemEventId.Clamp
			};

			newEvent.delay = 1f;
			itemClampEvent.events.Add(newEvent);
			
			showCompanionAtPositionSignal.Dispatch(CharacterPosition.middle, 0f, null);
			setCompanionCharacterStateSignal.Dispatch(CharacterState.boost_launch, true);
			
			audioService.Play(AudioId.BoostSlappyHand, true);
			
			RestorePlaySound(index);
			
			return true;
		}
	}

}
