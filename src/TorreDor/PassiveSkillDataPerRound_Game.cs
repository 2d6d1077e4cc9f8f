/*
 * Applies the current fight avatar's passive skills during a match. InitPassiveSkills collects
 * buff ids from the avatar's passive items and its owned mini character. Each public Update or
 * Init method then looks up every id's buff and switches on buff_type. The matching helper rolls a
 * percent chance and then spawns a bomb through initItem, raises score, charges the companion,
 * freezes a move, or affects a boss event. Per-combo guard flags and companion flags are set by
 * UpdateItemComponent and the Update...Flag methods, read by the score and boss helpers, and
 * cleared by ResetAtCombo. The other methods act only on the ids InitPassiveSkills last gathered.
 */
using System.Collections.Generic;
using strange.extensions.context.api;
using TorreDor;
using Entitas;
using static TorreDor.SkillDic;
using UnityEngine;

namespace TorreDor
{
	public class PassiveSkillDataPerRound_Game : IPassiveSkillDataPerRound_Game
	{
		
		[Inject]
		public InitItemSignal initItem { get; set; }
		
		[Inject]
		public ICompanion companion { get; set;}
		
		[Inject]
		public IBoard board { get; set; }
		
		[Inject]
		public IBuffDic buffDic { get; set; }
		
		[Inject]
		public IAvatarItemDic avatarItemDic { get; set; }
		
		[Inject]
		public IMiniCharDic miniDic { get; set; }
		
		[Inject]
		public IUser user { get; set; }
		
		[Inject]
		public IEntityCache repo { get; set; }
		
		[Inject]
		public IRound round { get; set; }
		
		[Inject]
		public IRoundStats roundStats { get; set; }

		[Inject]
		public ICharacterInfoList characterInfoList { get; set; }

		[Inject]
		public IScore score { get; set; }
		
		[Inject]
		public IUIState uiState { get; set; }
		
		/// <summary>
		/// Denominator for percent params. Chance rolls use Random.Range(1, BASE), whose int form
		/// excludes the upper bound, so rolls land in 1..99. A param_2 of 99 or more always passes,
		/// and 0 never does.
		/// </summary>
		private const int BASE = 100;
		
		/// <summary>
		/// Buff ids collected by InitPassiveSkills. Duplicates are kept, so a buff listed twice is
		/// applied twice on every pass.
		/// </summary>
		private List<int> avatarPassiveSkill = new List<int>();
		
		private int totalFreezeNum = 0;
		
		/// <summary>
		/// Pending frozen move, either 0 or 1. Every freeze helper rolls only while it is 0, and
		/// FreezeMove consumes it.
		/// </summary>
		private int freezeMoveNum = 0;
		
		/// <summary>
		/// The five flags below are once-per-combo guards set by the UpdateItemComponent helpers
		/// and cleared by ResetAtCombo.
		/// </summary>
		private bool hasScoreColor = false;
		
		private bool hasScoreBlock = false;
		
		private bool hasScoreBomb = false;
		
		private bool hasChargeBlock = false;
		
		private bool hasChargeColor = false;
		
		/// <summary>
		/// While set, every scored item gets the companion score bonus, not only items flagged
		/// Companion_Skill_Add.
		/// </summary>
		private bool isCompanionSkill = false; //super skill

		private bool isCompanionSkillSp = false; //skill_id == SKILL_1_1

		/// <summary>
		/// Set by UpdateFirstCombo and cleared by UpdateCombo; only the Remove4 boss-stun buff
		/// reads it.
		/// </summary>
		private bool isFirstCombo = false;

		/// <summary>
		/// Set by UpdateBombFlag and cleared at the start of both combo updates; it gates the bomb
		/// stun-extension buff.
		/// </summary>
		private bool isBombHit = false;
		
		
		public void ResetAtCombo()
		{
			hasScoreBomb = false;
			hasScoreBlock = false;
			hasScoreColor = false;
			hasChargeBlock = false;
			hasChargeColor = false;
			// A set Sp flag is cleared alone and isCompanionSkill stays set. With both flags set,
			// the first reset clears only Sp and the second clears isCompanionSkill.
			if(isCompanionSkillSp) 
			{
				isCompanionSkillSp = false;
			}
			else
			{
				isCompanionSkill = false;
			}
		}
		
		public void InitPassiveSkills()
		{
			// Cleared first, so calling this again does not duplicate ids.
			avatarPassiveSkill.Clear();
			var itemIds = user.avatarData.GetItemIDOfAvatar(user.avatarData.currentFightAvatarID);
			if(itemIds != null)
			{
				var avatarItems = avatarItemDic.GetAvatarGotItems(itemIds);
				for(int i = 0; i < avatarItems.Count; i++)
				{
					var avatarItem = avatarItems[i];
					if(avatarItem.skill_type == (int)SkillType.Passive)
					{
						// Each passive item adds three ids in this order, with no check on the
						// second or third.
						avatarPassiveSkill.Add(avatarItem.skill_id);
						avatarPassiveSkill.Add(avatarItem.skill_id_2);
						avatarPassiveSkill.Add(avatarItem.skill_id_3);
					}
				}
			}
			
			//迷你Char
			var charInfo = characterInfoList.GetCharacterByID(user.avatarData.currentFightAvatarID);
			// The mini character adds one id, and only when the player owns it and its skill type
			// is passive.
			if(user.miniLevelData.isMapMiniGot(charInfo.miniChar))
			{
				var mini = miniDic.getMiniCharByID(charInfo.miniChar);
				if(mini.skill_type == (int)SkillType.Passive)
				{
					avatarPassiveSkill.Add(mini.skill_id);
				}
			}
		}
		
		/// <summary>
		/// Uses the round and roundStats passed in, which shadow the injected properties of the
		/// same names.
		/// </summary>
		public void FreezeMove(IRound round, IRoundStats roundStats)
		{
			// A pending freeze decrements both move counts by one and is then cleared; for
			// example, round.moves goes from 10 to 9. With nothing pending the call does nothing.
			if(freezeMoveNum > 0)
			{
				freezeMoveNum = 0;
				
				round.moves--;
				roundStats.moves--;
			}
		}
		
		///<summary>冻结每回合的移动。 蒙面小子类型技能调用此字段。</summary>
		public void FreezeMoveByCompanion()
		{
			// Only FREEZE_MOVE_BY_COMPANION_SKILL buffs are checked; each one rolls through the
			// private overload.
			for (int i = 0; i < avatarPassiveSkill.Count; i++)
			{
				int id = avatarPassiveSkill[i];
				IBuff buff = buffDic.getBuffById(id);
				BuffTypeID typeId = (BuffTypeID)buff.buff_type;
				
				switch (typeId)
				{
					case BuffTypeID.FREEZE_MOVE_BY_COMPANION_SKILL:
						
						FreezeMoveByCompanion(buff);
						
						break;
				}
			}
		}
		
		#region update and add item's buff_components
		
		/// <summary>
		/// REMOVE4_BOMB here and COMBO_BOMB in UpdateCombo both spawn through AddBombByCombo.
		/// Freeze buffs are not checked on the first combo.
		/// </summary>
		public void UpdateFirstCombo( Combo combo )
		{
			isFirstCombo = true;
			isBombHit = false;

			for (int i = 0; i < avatarPassiveSkill.Count; i++)
			{
				int id = avatarPassiveSkill[i];
				IBuff buff = buffDic.getBuffById(id);
				BuffTypeID typeId = (BuffTypeID)buff.buff_type;

				switch (typeId)
				{
					case BuffTypeID.REMOVE4_BOMB:

						AddBombByCombo(combo, buff);
						
						break;
						
					case BuffTypeID.COLOR_RANDOM_BOMB:
						
						AddRandomBombByColor(combo, buff);
						
						break;

					case BuffTypeID.COLOR_BOMB:

						AddBombByColor(combo, buff);

						break;
				}
			}

		}

		///<summary>连消的技能效果： 出现炸弹、 冻结每回合的移动。</summary>
		public void UpdateCombo( Combo combo )
		{
			// After this, AddBossStunnedMoreByRemove4 no longer applies until the next
			// UpdateFirstCombo.
			isFirstCombo = false;
			isBombHit = false;

			for (int i = 0; i < avatarPassiveSkill.Count; i++)
			{
				int id = avatarPassiveSkill[i];
				IBuff buff = buffDic.getBuffById(id);
				BuffTypeID typeId = (BuffTypeID)buff.buff_type;
				
				switch (typeId) 
				{
					case BuffTypeID.COMBO_BOMB:
						AddBombByCombo(combo, buff);
						break;
					case BuffTypeID.COLOR_RANDOM_BOMB:
						AddRandomBombByColor(combo, buff);
						break;
					case BuffTypeID.FREEZE_MOVE_BY_COMBO:
						FreezeMoveByCombo(buff);
						break;
					case BuffTypeID.COLOR_BOMB:
						AddBombByColor(combo, buff);
						break;
				}
			}
		}
		
		private void FreezeMoveByCombo(IBuff buff)
		{
			// Rolls 1..99 against param_2 percent. Because an already pending freeze blocks the
			// roll, at most one move is frozen per FreezeMove.
			if(Random.Range(1, BASE) <= buff.param_2 && freezeMoveNum == 0)
			{
				freezeMoveNum++;
			}
		}
		
		private void FreezeMoveByCompanion(IBuff buff)
		{
			// Same roll as FreezeMoveByCombo, reached from the public FreezeMoveByCompanion.
			if(Random.Range(1, BASE) <= buff.param_2 && freezeMoveNum == 0)
			{
				freezeMoveNum++;
			}
		}

		private void FreezeMoveAtStart(IBuff buff)
		{
			// Same roll, reached from InitGame at the start of a match.
			if(Random.Range(1, BASE) <= buff.param_2 && freezeMoveNum == 0)
			{
				freezeMoveNum++;
			}
		}
		
		///<summary>消除指定颜色的宝石后有一定概率冻结下一回合的移动。</summary>
		private void FreezeMoveByColor(Entity item, IBuff buff)
		{
			var color = item.GetComponent<ItemColor>(CId.ItemColor);
			if(color == null)
				return;
			
			int colorId = (int)color.id;
			
			// param_1 holds the color id to match. Items with no color never freeze.
			if(buff.param_1 == colorId && Random.Range (1, BASE) <=  buff.param_2 && freezeMoveNum == 0)
			{
				freezeMoveNum++;
			}
		}

		///<summary>如果消除的道具类型为指定类型，有一定概率冻结下一回合的移动。</summary>
		private void FreezeMoveByBlock(Entity item, IBuff buff)
		{
			// param_1 holds the item type id to match; a null item or a missing type skips the
			// roll.
			if(item != null && item.HasComponent(CId.ItemType))
			{
				var type = item.GetComponent<ItemType>(CId.ItemType);
				if((int)type.id == buff.param_1)
				{
					if(Random.Range (1, BASE) <=  buff.param_2 && freezeMoveNum == 0)
					{
						freezeMoveNum++;
					}
				}
			}

		}

		///<summary>
		/// 技能类型： 宝石得分
		/// 消除XX宝石有概率增加分数
		/// </summary>
		public void UpdateNormalScore( Entity item )
		{
			// Reads the amount before any buff below raises it, so baseScore gets the unbuffed
			// value.
			uiState.victoryView.baseScore += GetBaseNormalScore(item);

			for (int i = 0; i < avatarPassiveSkill.Count; i++)
			{
				int id = avatarPassiveSkill[i];
				IBuff buff = buffDic.getBuffById(id);
				BuffTypeID typeId = (BuffTypeID)buff.buff_type;
				
				switch (typeId)
				{
					// The bomb bonus applies only once UpdateItemComponent has set hasScoreBomb
					// this combo. The block and color bonuses below test the item itself instead.
					case BuffTypeID.BOMB_ADD_SCORE:
						
						AddNormalScoreByBomb(item, buff);
						
						break;
					
					case BuffTypeID.BLOCK_ADD_SCORE:
						
						AddNormalScoreByBlock(item, buff);
						
						break;
					
					case BuffTypeID.COLOR_ADD_SCORE:
						
						AddNormalScoreByColor(item, buff);
						
						break;
					
					case BuffTypeID.COMPANION_ADD_SCORE:
						
						AddNormalScoreByCompanion(item, buff);
						
						break;
					
					case BuffTypeID.ADD_ALL_NORMAL_SCORE:
						
						AddNormalScoreByAll(item, buff);
						
						break;
				}
			}

			// Runs after the buffs, so amountBySkill gains the item's whole amount including any
			// bonus just added.
			if(isCompanionSkill || item.HasComponent(CId.Companion_Skill_Add))
			{
				var score = item.GetComponent<ScoringValue>(CId.ScoringValue);
				this.score.amountBySkill += score.amount;
			}
		}

		///<summary>
		/// common skill type: 宝石 层次分
		/// 被消除的%d个类型宝石分数构成类型增加
		/// </summary>
		public void UpdateLayerScore(Entity item)
		{
			for (int i = 0; i < avatarPassiveSkill.Count; i++)
			{
				int id = avatarPassiveSkill[i];
				IBuff buff = buffDic.getBuffById(id);
				BuffTypeID typeId = (BuffTypeID)buff.buff_type;
		
				switch (typeId)
				{
					case BuffTypeID.BOMB_ADD_SCORE:
		
						AddLayerScoreByBomb(item, buff);
		
						break;
		
					case BuffTypeID.BLOCK_ADD_SCORE:
		
						AddLayerScoreByBlock(item, buff);
		
						break;
		
					case BuffTypeID.COLOR_ADD_SCORE:
		
						AddLayerScoreByColor(item, buff);
		
						break;

					case BuffTypeID.COMPANION_ADD_SCORE:

						AddLayerScoreByCompanion(item, buff);

						break;
				}
			}

			// For layer scoring, companion items are only marked on Score_More as skill-made;
			// amountBySkill is not changed.
			if(isCompanionSkill || item.HasComponent(CId.Companion_Skill_Add))
			{
				item.EnsureComponent<BuffArg>(CId.Score_More).isSkill = true;
			}
		}
		

		///<summary>
		/// 消除XX类型道具触发后有概率冻结每回合的移动
		/// 消除该颜色宝石触发后有概率冻结每回合的移动
		/// </summary>
		public void UpdateItemComponent(Entity item, List<int> affectedIndices)
		{
			for (int i = 0; i < avatarPassiveSkill.Count; i++)
			{
				int id = avatarPassiveSkill[i];
				IBuff buff = buffDic.getBuffById(id);
				BuffTypeID typeId = (BuffTypeID)buff.buff_type;
				
				switch (typeId)
				{
					case BuffTypeID.BOMB_ADD_SCORE:
						UpdateBombScoreFlag(item, buff);
						break;

					case BuffTypeID.BLOCK_ADD_SCORE:
						UpdateBlockScoreFlag(item, buff);
						break;

					case BuffTypeID.COLOR_ADD_SCORE:
						UpdateColorScoreFlag(item, buff);
						break;

					// BOMB_CHARGE goes to the same block-type charge as BLOCK_CHARGE and shares
					// the hasChargeBlock guard, so only one of them charges per combo.
					case BuffTypeID.BOMB_CHARGE:
						AddCompanionChargeByBlock(item, buff);
						break;
					
					case BuffTypeID.BLOCK_BOMB:
						AddBombByBlock(item, buff);
						break;
					
					case BuffTypeID.FREEZE_MOVE_BY_BLOCK:
						FreezeMoveByBlock(item, buff);
						break;

					case BuffTypeID.COLOR_CHARGE: 
						AddCompanionChargeByColor(item, buff);
						break;
						
					case BuffTypeID.BLOCK_CHARGE:
						AddCompanionChargeByBlock(item, buff);
						break;
						
					case BuffTypeID.BLOCK_RANDOM_BOMB:
						
						AddRandomBombByBlock(item, buff);
						
						break;

					case BuffTypeID.FREEZE_MOVE_BY_COLOR:
						
						FreezeMoveByColor(item, buff);
						break;
				}
			}
		}
		
		#endregion

		
		///<summary>游戏开始时，随机出现炸弹，随机冻结。</summary>
		public void InitGame()
		{
			for (int i = 0; i < avatarPassiveSkill.Count; i++) 
			{
				int id = avatarPassiveSkill[i];
				IBuff buff = buffDic.getBuffById(id);
				BuffTypeID typeId = (BuffTypeID)buff.buff_type;
				switch (typeId) 
				{
					// Each MINI_INIT_BOMB buff makes its own placement attempt, and a start freeze
					// sets up a pending move freeze.
					case BuffTypeID.MINI_INIT_BOMB:
						InitRandomBomb(buff);
						break;
					case BuffTypeID.FREEZE_MOVE_AT_START:
						FreezeMoveAtStart(buff);
						break;
				}
			}
		}
		
		///<summary>游戏开始时随机出现炸弹。</summary>
		private void InitRandomBomb(IBuff buff)
		{
			// Makes up to six random picks. A pick is dropped if the item lacks a position,
			// param_3 is blank, or the cell or a neighbour already holds a bomb-like item. The
			// first accepted pick is turned into param_3's item.
			bool succeeded = true;
			int maxLoops = 6;
			
			while(succeeded)
			{
				Dictionary<int, Entity> blocks = board.FindRandomItemWithComponent(LayerId.Items, 1);
				
				if(blocks.Count > 0)
				{
					// Every path breaks after the first key, so only one entry of the returned map
					// is looked at per pass.
					foreach (var index in blocks.Keys)
					{
						Entity block = blocks[index];

						BoardPosition bp = block.GetComponent<BoardPosition>(CId.BoardPosition);
						if(bp == null)
							break;

						int blockIndex = bp.index;
						//替换出现炸弹的炸弹类型为空，不出现
						if(string.IsNullOrEmpty(buff.param_3.Trim()))
							break;

						IList<int> neibors = board.GetNeighborIndices(blockIndex);
						// Adding the chosen cell lets HasBomb check it along with its neighbours.
						neibors.Add(blockIndex);
						//该块及其相邻块里没有Bullet、Bomb、BulletStar、BulletBomb、RainBullet...
						if(HasBomb(neibors))
							break;
						
						initItem.Dispatch(block, buff.param_3, blockIndex, new InitItemOptionsVO {
							initFromLevelData = false
						});

						succeeded = false;

						break;
					}
				}

				// The counter drops on every pass, placed or not; six rejected picks end the loop
				// with no bomb.
				maxLoops--;
				if(maxLoops <= 0)
					succeeded = false;
			}
		}
		
		#region add item's buff_component
		/// <summary>
		/// Returns true if any listed index holds an item of a bomb-like type. Empty cells and
		/// typeless items are ignored, and a null list returns false.
		/// </summary>
		private bool HasBomb(IList<int> neibors)
		{
			for(int i = 0; neibors != null && i < neibors.Count; i++)
			{
				int index = neibors[i];
				Entity item = board.GetItemAt(LayerId.Items, index);
				if (item != null)
				{
					var type = item.GetComponent<ItemType>(CId.ItemType);
					if (type != null)
					{
						ItemTypeId typeId = type.id;
						if(typeId == ItemTypeId.Bullet ||
						   typeId == ItemTypeId.Bomb ||
						   typeId == ItemTypeId.BulletStar ||
						   typeId == ItemTypeId.BulletBomb ||
						   typeId == ItemTypeId.RainBullet ||
						   typeId == ItemTypeId.DoubleBomb||
						   typeId == ItemTypeId.RainBomb ||
						   typeId == ItemTypeId.Rainbow)
						{
							return true;
						}
					}
				}
			}

			return false;
		}
		
		///<summary>
		/// 如果消除的道具类型为指定类型，概率出现指定的炸弹。
		/// 参数表中合法的炸弹类型为"s"、"b"、"r"
		/// </summary>
		private void AddBombByBlock( Entity item, IBuff buff )
		{
			var type = item.GetComponent<ItemType>(CId.ItemType);
			if(type == null)
				return;
			
			var bp = item.GetComponent<BoardPosition>(CId.BoardPosition);
			if(bp == null)
				return;
			
			// param_1 is the removed item's type, param_3 the item to create and param_2 the
			// percent chance. The blank check runs before the roll.
			if((int)type.id == buff.param_1)
			{
				//替换出现炸弹的炸弹类型为空，不出现
				if(string.IsNullOrEmpty(buff.param_3.Trim()))
					return;

				if(Random.Range(1, BASE) <= buff.param_2)
				{
					// The new item is dispatched for whatever entity is now at the removed item's
					// index.
					Entity entityItem = board.GetItemAt (LayerId.Items, bp.index);
					initItem.Dispatch(entityItem, buff.param_3, bp.index, new InitItemOptionsVO {
						initFromLevelData = false
					});
				}
			}
		}
		
		///<summary>如果消除的炸弹颜色为指定颜色，概率出现指定的炸弹类型。</summary>
		private void AddBombByColor(Combo combo, IBuff buff)
		{
			// Only a positive center index qualifies, so a combo centered on index 0 spawns
			// nothing.
			if(combo.center > 0)
			{
				var centerItem = board.GetItemAt(LayerId.Items, combo.center);
				var color = centerItem.GetComponent<ItemColor>(CId.ItemColor);
				if(color == null)
					return;
				
				var bp = centerItem.GetComponent<BoardPosition>(CId.BoardPosition);
				if(bp == null)
					return;
				
				int colorId = (int)color.id;
				
				// Here the roll happens before the blank param_3 check, so a blank param_3 still
				// uses the roll but spawns nothing.
				if(buff.param_1 == colorId && Random.Range(1,BASE) <=  buff.param_2)
				{
					//替换出现炸弹的炸弹类型为空，不出现
					if(string.IsNullOrEmpty(buff.param_3.Trim()))
						return;

					//特殊道具创建在中央，如果本身不需要消除，下次消除时会生成道具
					initItem.Dispatch(centerItem, buff.param_3, bp.index, new InitItemOptionsVO {
						initFromLevelData = false
					});
				}
			}
		}
		
		///<summary>如果消除的炸弹颜色为指定颜色，概率出现随机炸弹类型。</summary>
		private void AddRandomBombByColor(Combo combo, IBuff buff)
		{
			if(combo.center > 0)
			{
				var color = board.GetItemAt(LayerId.Items, combo.center)
					.GetComponent<ItemColor>(CId.ItemColor);
				if(color == null)
					return;
				
				int colorId = (int)color.id;
				// param_3 is not read; the bomb kind comes from GetRandomBomb instead.
				if(buff.param_1 == colorId && Random.Range(1,BASE) <=  buff.param_2)
				{
					string bomb = GetRandomBomb();

					var centerItem = board.GetItemAt(LayerId.Items, combo.center);
					// 特殊道具创建在中央，如果本身不需要消除，下次消除时会生成道具
					initItem.Dispatch(centerItem, bomb, combo.center, new InitItemOptionsVO{
						initFromLevelData = false
					});
				}
			}
		}
		
		///<summary>如果消除的道具类型为指定类型，概率出现随机炸弹类型。</summary>
		private void AddRandomBombByBlock(Entity item, IBuff buff)
		{
			var type = item.GetComponent<ItemType>(CId.ItemType);
			if(type == null)
				return;
			
			var bp = item.GetComponent<BoardPosition>(CId.BoardPosition);
			if(bp == null)
				return;
			
			// Like AddBombByBlock, but with a random bomb kind and no param_3 check.
			if((int)type.id == buff.param_1 && Random.Range (1, BASE) <=  buff.param_2)
			{
				string bomb = GetRandomBomb();
				var entityItem = board.GetItemAt(LayerId.Items, bp.index);
				initItem.Dispatch(entityItem, bomb, bp.index, new InitItemOptionsVO {
					initFromLevelData = false
				});
			}
		}
		
		///<summary>随机获得炸弹类型。</summary>
		private string GetRandomBomb()
		{
			string[] bombArr = {"s", "b", "r"};
			// Random.Range(0, 3) with int bounds gives 0, 1 or 2, so each of "s", "b" and "r" is
			// equally likely.
			int index = Random.Range (0, bombArr.Length);
			return bombArr[index];
		}
		
		///<summary>如果连消数达到某个值，出现指定的炸弹类型。</summary>
		private void AddBombByCombo(Combo combo, IBuff buff)
		{
			if(combo.center > 0)
			{
				var centerItem = board.GetItemAt(LayerId.Items, combo.center);
				// Only combo.center and the param_2 roll are read; the size of the combo is not
				// checked here.
				if(Random.Range(1,BASE) <=  buff.param_2)
				{
					//替换出现炸弹的炸弹类型为空，不出现
					if(string.IsNullOrEmpty(buff.param_3.Trim()))
						return;

					//特殊道具创建在中央，如果本身不需要消除，下次消除时会生成道具
					initItem.Dispatch(centerItem, buff.param_3, combo.center, new InitItemOptionsVO {
						initFromLevelData = false
					});
				}
			}
		}
		
		#endregion
		
		#region update score flags
		/// <summary>
		/// Sets hasScoreBomb at most once per combo, when a removed item's type matches param_1 and
		/// the buff has a positive percent.
		/// </summary>
		private void UpdateBombScoreFlag(Entity item, IBuff buff)
		{
			if(hasScoreBomb)
				return;
			
			var type = item.GetComponent<ItemType>(CId.ItemType);
			if(type == null)
				return;
			
			if((int)type.id == buff.param_1)
			{
				if(buff.param_2 > 0)
				{
					hasScoreBomb = true;
				}
			}
		}
		
		private void AddNormalScoreByBomb(Entity item, IBuff buff)
		{
			if(!hasScoreBomb)
				return;
				
			AddNormalScore(item, buff);
		}
		
		private void AddLayerScoreByBomb(Entity item, IBuff buff)
		{
			if(!hasScoreBomb)
				return;
				
			AddLayerScore(item, buff);
		}
		
		private void UpdateColorScoreFlag(Entity item, IBuff buff)
		{
			if(hasScoreColor)
				return;
			
			var color = item.GetComponent<ItemColor>(CId.ItemColor);
			if(color == null)
				return;
			
			int colorId = (int)color.id;
			
			if(buff.param_1 == colorId)
			{
				if(buff.param_2 > 0)
				{
					hasScoreColor = true;
				}
			}
		}
		
		private void AddNormalScoreByCompanion(Entity item, IBuff buff)
		{
			// Without an active companion skill, only items flagged Companion_Skill_Add get the
			// bonus; with it, every item does.
			if(!isCompanionSkill)
			{
				if(item.HasComponent(CId.Companion_Skill_Add))
					AddNormalScore(item, buff);
				return;
			}
			//伙伴技能卡，全部Item都加
			AddNormalScore(item, buff);
		}
		
		private void AddNormalScoreByColor(Entity item, IBuff buff)
		{
			var color = item.GetComponent<ItemColor>(CId.ItemColor);
			if(color == null)
				return;
			
			int colorId = (int)color.id;
			
			if(buff.param_1 == colorId)
			{
				AddNormalScore(item, buff);
			}
		}
		
		private void AddNormalScoreByAll(Entity item, IBuff buff)
		{
			// Any item with a color qualifies, whatever the color; colorless items get nothing.
			var color = item.GetComponent<ItemColor>(CId.ItemColor);
			if(color == null)
				return;
			
			AddNormalScore(item, buff);
		}
		
		private void AddLayerScoreByCompanion(Entity item, IBuff buff)
		{
			if(!isCompanionSkill)
			{
				if(item.HasComponent(CId.Companion_Skill_Add))
					AddLayerScore(item, buff);
				return;
			
			}
			//伙伴技能卡，全部Item都加
			AddLayerScore(item, buff);
		}
		
		private void AddLayerScoreByColor(Entity item, IBuff buff)
		{
			var color = item.GetComponent<ItemColor>(CId.ItemColor);
			if(color == null)
				return;
			
			int colorId = (int)color.id;
			
			if(buff.param_1 == colorId)
			{
				AddLayerScore(item, buff);
			}
		}
		
		private void UpdateBlockScoreFlag(Entity item, IBuff buff)
		{
			if(hasScoreBlock)
				return;
			
			var type = item.GetComponent<ItemType>(CId.ItemType);
			if(type == null)
				return;
			
			if((int)type.id == buff.param_1)
			{
				if(buff.param_2 > 0)
				{
					hasScoreBlock = true;
				}
			}
		}
		
		private void AddNormalScoreByBlock(Entity item, IBuff buff)
		{
			var type = item.GetComponent<ItemType>(CId.ItemType);
			if(type == null)
				return;
			
			if((int)type.id == buff.param_1)
			{
				AddNormalScore(item, buff);
			}
		}
		
		private void AddLayerScoreByBlock(Entity item, IBuff buff)
		{
			var type = item.GetComponent<ItemType>(CId.ItemType);
			if(type == null)
				return;
			
			if((int)type.id == buff.param_1)
			{
				AddLayerScore(item, buff);
			}
			
		}

		private int GetBaseNormalScore(Entity item)
		{
			var scoreNode = item.GetComponent<ScoringValue>(CId.ScoringValue);
			if(scoreNode == null)
				return 0;

			return scoreNode.amount;
		}
		///<summary>增加普通分数。伙伴技能用到了 Companion_Skill_Add Flag</summary>
		private void AddNormalScore(Entity item, IBuff buff)
		{
			var scoreNode = item.GetComponent<ScoringValue>(CId.ScoringValue);
			if(scoreNode == null)
				return;
			
			if(buff.param_2 > 0)
			{
				// Integer math truncates. For amount 30 and param_2 25, 30*25/100 = 7, so amount
				// becomes 37 and happinessScore rises by 7.
				int add = scoreNode.amount * buff.param_2 / BASE;
				uiState.victoryView.happinessScore += add;
				scoreNode.amount += add;

				BoardPosition boardPos = item.GetComponent<BoardPosition>(CId.BoardPosition);
				if(boardPos != null)
				{
					var fieldItem = board.GetItemAt(LayerId.Fields, boardPos.index);
					// The percent adds up on the Fields-layer entity at the same index, so two
					// buffs of 25 and 10 on one cell record 35.
					fieldItem.EnsureComponent<BuffArg>(CId.Score_More).buff += buff.param_2;
				}
			}
		}
		
		///<summary>增加层次分数。伙伴技能用到了 Companion_Skill_Add Flag</summary>
		private void AddLayerScore(Entity item, IBuff buff)
		{
			if(item.GetComponent(CId.LayerScoring) == null)
				return;
			
			if(buff.param_2 > 0)
			{
				// Items without a Score_Scale component get no layer bonus and no Score_More
				// record.
				Score_Scale scaleBuff = item.GetComponent<Score_Scale>(CId.Score_Scale);
				
				if(scaleBuff != null)
				{
					// param_2 20 gives a multiplier of 1.2. A scale below 1 is replaced, so 0.5
					// becomes 1.2; a scale of 1.5 is multiplied and becomes 1.8.
					float add = 1f + ((float)buff.param_2 / 100f);
					if(scaleBuff.scale < 1f)
					{
						scaleBuff.scale = add;
					}
					else
					{
						scaleBuff.scale *= add;
					}
					BoardPosition boardPos = item.GetComponent<BoardPosition>(CId.BoardPosition);
					if(boardPos != null)
					{
                        var fieldItem = board.GetItemAt(LayerId.Fields, boardPos.index);
						fieldItem.EnsureComponent<BuffArg>(CId.Score_More).buff += buff.param_2;
                    }
				}
			}
		}
		#endregion

		#region update companion charge flags
		//消除某颜色，伙伴技能积累增加
		private void AddCompanionChargeByColor(Entity item, IBuff buff)
		{
			// Charges by param_2 at most once per combo. A non-matching color leaves the guard
			// unset, so a later item can still charge.
			if(hasChargeColor)
				return;
			
			var color = item.GetComponent<ItemColor>(CId.ItemColor);
			if(color == null)
				return;
			
			int colorId = (int)color.id;
			
			if(buff.param_1 == colorId)
			{
				companion.Charge(buff.param_2);
				
				hasChargeColor = true;
			}
		}
		#endregion

		/// <summary>伙伴技能充能
		/// 增加伙伴技能充能速度</summary>
		public float AddCharge(float chargeNum)
		{
			// Returns only the extra charge, not chargeNum plus it. With chargeNum 50 and
			// ADD_SKILL_CHARGE buffs of 10 and 20, the result is 5 + 10 = 15.
			float add = 0;
			for (int i = 0; i < avatarPassiveSkill.Count; i++)
			{
				int id = avatarPassiveSkill[i];
				IBuff buff = buffDic.getBuffById(id);
				int addNum = 0;
				BuffTypeID typeId = (BuffTypeID)buff.buff_type;
				if(typeId == BuffTypeID.ADD_SKILL_CHARGE)
				{
					addNum = buff.param_2;
                    if (addNum > 0)
                    {
					   add += (chargeNum) * addNum / 100f;
                    }
                }
            }
            return add;
		}
		
		
		//消除某种道具，伙伴技能积累增加
		private void AddCompanionChargeByBlock(Entity item, IBuff buff)
		{
			// Shared by BOMB_CHARGE and BLOCK_CHARGE, so the first matching item of either kind
			// uses up the guard for the combo.
			if(hasChargeBlock)
				return;
			
			var type = item.GetComponent<ItemType>(CId.ItemType);
			if(type == null)
				return;
			
			if((int)type.id == buff.param_1)
			{
				companion.Charge(buff.param_2);
				hasChargeBlock = true;
				return;
			}
		}

		#region boss skill
		public void UpdateBoss(IBoss boss, ItemEvents.Event itemEvent, IObjectives objectives, int damage)//具体实现游戏模式“boss”类型的技能
		{
			// Buffs run in list order, and the stun buffs write into itemEvent.options. A stun set
			// by one buff is seen only by stun-reading buffs that come later in the list.
			for (int i = 0; i < avatarPassiveSkill.Count; i++)
			{
				int id = avatarPassiveSkill[i];
				IBuff buff = buffDic.getBuffById(id);
				BuffTypeID typeId = (BuffTypeID)buff.buff_type;

				switch (typeId)
				{
					case BuffTypeID.BOSS_DEFEAT_ADD_SCORE:
						AddScoreByDefeatBoss(boss, itemEvent, buff);
						break;

					// Charges on every call, without looking at the event.
					case BuffTypeID.BOSS_HIT_CHARGE:
						AddCompanionChargeByHitBoss(boss, itemEvent, buff);
						break;

					case BuffTypeID.BOSS_STUNNED_CHARGE:
						AddCompanionChargeByStunnedBoss(boss, itemEvent, buff);
						break;

					case BuffTypeID.BOSS_STUNNED_DAMAGE:
						AddBossDamageByStunnedBoss(itemEvent, objectives, damage, buff);
						break;

					case BuffTypeID.BOSS_REMOVE4_STUNNED_MORE:
						AddBossStunnedMoreByRemove4(boss, itemEvent, buff);
						break;

					case BuffTypeID.BOSS_BOMB_STUNNED_MORE:
						AddBossStunnedMoreByBomb(boss, itemEvent, buff);
						break;
				}
			}
		}

		private void AddBossStunnedMoreByRemove4(IBoss boss, ItemEvents.Event bossEvent, IBuff buff)
		{
			// Only the first combo can stun through this buff. The stun is written back to the
			// event's stunned option, so later buffs in this loop see it.
			if(!isFirstCombo)
				return;
			//概率眩晕boss
			if(Random.Range(1,BASE) <= buff.param_2)
			{
				boss.isStunned = true;
				bossEvent.options["stunned"] = boss.isStunned;
			}
		}

		public void UpdateBombFlag()
		{
			isBombHit = true;
		}

		private void AddBossStunnedMoreByBomb(IBoss boss, ItemEvents.Event bossEvent, IBuff buff)
		{
			if(!isBombHit)
				return;

			//增加boss眩晕的回合
			if(boss.isStunned && Random.Range(1,BASE) <= buff.param_2)
			{
				// Only records one extra stun turn in the event options; it needs a bomb hit this
				// combo and a boss that is already stunned.
				bossEvent.options["STUNNED_NUM"] = 1;
			}
		}

		private void AddScoreByDefeatBoss(IBoss boss, ItemEvents.Event itemEvent, IBuff buff)
		{
			if(IsKillingEvent(itemEvent))
			{
				// On the killing hit, every entity waiting to be scored gains param_2 percent,
				// truncated as in AddNormalScore, and its Fields cell records the percent.
				var items = repo.GetCollection(CId.ScoringValue, CId.ToBeScored).GetEntities();
                foreach (var item in items)
				{
					var scoreNode = item.GetComponent<ScoringValue>(CId.ScoringValue);
					if(scoreNode != null)
					{
						scoreNode.amount += (scoreNode.amount * buff.param_2 / BASE);

						BoardPosition boardPos = item.GetComponent<BoardPosition>(CId.BoardPosition);
						if(boardPos != null)
						{
							var fieldItem = board.GetItemAt(LayerId.Fields, boardPos.index);
							fieldItem.EnsureComponent<BuffArg>(CId.Score_More).buff += buff.param_2;
                        }
					}
				}
			}
		}

		private void AddCompanionChargeByHitBoss(IBoss boss, ItemEvents.Event itemEvent, IBuff buff)
		{
			companion.Charge(buff.param_2);
		}

		private void AddCompanionChargeByStunnedBoss(IBoss boss, ItemEvents.Event itemEvent, IBuff buff)
		{
			if(IsStunningEvent(itemEvent))
			{
				companion.Charge(buff.param_2);
			}
		}

		private void AddBossDamageByStunnedBoss(ItemEvents.Event itemEvent, IObjectives objectives, int damage, IBuff buff)
		{
			if(IsStunningEvent(itemEvent))
			{
                // Converting to float keeps fractions: damage 5 at 50 percent adds 2.5.
                float boss_damage = damage;
                // Damage 40 with param_2 50 adds 20.0 of boss progress and counts one BossHit.
                objectives.AddTypeFloat(ItemTypeId.Boss, buff.param_2 * boss_damage / 100);
				objectives.AddType(ItemTypeId.BossHit, 1);
			}
		}

		private bool IsStunningEvent(ItemEvents.Event itemEvent)
		{
			// Reads the stunned option as a bool, so the option must be set on the event.
			return (bool)itemEvent.options["stunned"];
		}

		private bool IsKillingEvent(ItemEvents.Event itemEvent)
		{
			// A kill is a hit that takes hitpoints from above 0 to 0 or below; both options are
			// read as ints.
			return (int)itemEvent.options["hitpointsStart"] > 0 && (int)itemEvent.options["hitpoints"] <= 0;
		}
		#endregion
		
		public void UpdateCompanionFlag()
		{
			// Stays set until ResetAtCombo clears it, which a pending Sp flag can delay by one
			// reset.
			isCompanionSkill = true;
		}

		public void UpdateCompanionFlagSp()
		{
			// Makes the next ResetAtCombo clear only this flag and keep isCompanionSkill.
			isCompanionSkillSp = true;
		}
	}
}
