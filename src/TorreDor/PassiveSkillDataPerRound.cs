/*
 * Holds the passive skill ids active for a round and applies their buff effects when callers
 * invoke it at set points: move count, initial board items, score, companion charge and boss
 * objectives. Each public method walks passiveSkillID, looks up every id in buffDic, casts
 * buff_type to BuffTypeID and acts only on the types it handles. Buff parameters are percentages
 * divided by BASE. The board, signal, round and cache properties carry no Inject attribute, so
 * OnInitItemNextStep needs _board, _initItemSignal, entityCache and itemFactory assigned before it
 * runs.
 */
using System;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using Entitas;
using strange.extensions.injector.api;

namespace TorreDor
{
	public class PassiveSkillDataPerRound:IPassiveSkillDataPerRound
	{
		/// <summary>
		/// Percentage divisor for buff parameters, e.g. param_1 of 20 on a value of 500 gives 500 *
		/// 20 / 100 = 100 extra.
		/// </summary>
		private const int BASE = 100;

		[Inject]
		public IBuffDic buffDic{ get; set;}

		[Inject]
		public IUser user{ get; set;}

		[Inject]
		public IGameConfig gameConfig { get; set;}

		[Inject]
		public ILevelList levelList { get; set; }

    	[Inject]
		public ICustomLevelDic customLevelDic { get; set; }

		[Inject]
		public ISkillDic skillDic { get; set; }

		[Inject]
		public IActivityConfig activity{ get; set;}

		private List<int> _serialVictorySkillID = new List<int> ();

		/// <summary>
		/// Read-only property over the backing list, so callers fill it by adding ids to the
		/// returned list; every apply method iterates this list.
		/// </summary>
		public List<int> passiveSkillID{
			get{ return _passiveSkillID; }
		}

		public List<int> serialVictorySkillID{
			get{ return _serialVictorySkillID; }
			set{ _serialVictorySkillID = value; }
		}

		private List<int> _superReviveSkillID = new List<int> ();
		public List<int> superReviveSkillID{
			get{ return _superReviveSkillID; }
			set{ _superReviveSkillID = value; }
		}

		public Custem_Level_Item bonusItem{ get; set;}

		public bool isGoldBonus { get; set;}

		public bool firstLuckyBonus { get; set;}

		private List<int> _passiveSkillID= new List<int >();

		public IBoard _board { get; set; }

		public InitItemSignal _initItemSignal { get; set; }

		public UpdateGameUISignal _updateGameUi { get; set; }

		public PrepareMoveSignal _prepareMove { get; set; }

		public IRound _round { get; set; }

		public ICompanion _companion { get; set; }

		public IObjectives _objective { get; set; }

		public IBoss _boss { get; set; }

		public IEntityCache entityCache { get; set; }

		public IItemFactory itemFactory { get; set; }

		/// <summary>
		/// Leaves superReviveSkillID, isGoldBonus and firstLuckyBonus as they are;
		/// serialVictorySkillID is cleared in place, so a list assigned through its setter is
		/// emptied too.
		/// </summary>
		public void Clear(){

			bonusItem = null;
			passiveSkillID.Clear ();
			serialVictorySkillID.Clear ();
		}

		/// <summary>
		/// Initialize something with current Round. eg. Add moves number
		/// </summary>
		/// <param name="round">current Round</param>
		public void InitRound(IRound round){
			// Each ADD_MOVE buff applies separately, so two such buffs stack.
			for(int i=0;i<passiveSkillID.Count;i++){
				int id = passiveSkillID[i];
				IBuff buff = buffDic.getBuffById(id);
				BuffTypeID type = (BuffTypeID)buff.buff_type;
				if (type == BuffTypeID.ADD_MOVE) {
					AddMoves (round, buff);
				}
			}
		}
		//BUFF LOGIC
		/// <summary>
		/// Add moves with buff data.
		/// </summary>
		/// <param name="round">current round</param>
		/// <param name="buff">current skill buff data</param>
		private void AddMoves(IRound round,IBuff buff){
			// A zero or negative param_1 is ignored, so this buff never lowers the move limit;
			// e.g. maxMoves 20 with param_1 5 becomes 25.
			if (buff.param_1 > 0 ){
				round.maxMoves += buff.param_1;
			}
		}
		/// <summary>
		/// Initialize somthing with current Board. eg. Random create items.
		/// </summary>
		/// <param name="board">current board</param>
		public void InitBaord(IBoard board,InitItemSignal initItem){
			for(int i = 0;i<passiveSkillID.Count;i++){
				int id = passiveSkillID [i];
				IBuff buff = buffDic.getBuffById (id);
				BuffTypeID type = (BuffTypeID)buff.buff_type;
				// Only INIT_BOMB is handled; any other buff type falls through the switch
				// untouched.
				switch (type) {
				case BuffTypeID.INIT_BOMB:
					InitBomb (board, initItem, buff);
					break;
				}
			}
		}
		/// <summary>
		/// 初始化随机地块上的道具（比如说火箭等等）.
		/// </summary>
		/// <param name="board">Board.</param>
		private void InitBomb(IBoard board,InitItemSignal initItem, IBuff buff){
			// Requests one random item on the Items layer; the dictionary is keyed by board index,
			// and the signal fires once per entry with param_3 as the item type.
			Dictionary<int, Entity> items = board.FindRandomItemWithComponent (LayerId.Items, 1);
			foreach(int index in items.Keys){
				string type = buff.param_3;
				Entity item = items [index];
				initItem.Dispatch(item, type, index, new InitItemOptionsVO{ initFromLevelData = true });
			}
        }

		/// <summary>
		/// Add Score
		/// </summary>
		/// <param name="score">add score when Score Component will be Replace.</param>
		public void AddScore(IScore score){
			// The pre-buff amount is captured so every ADD_SCORE buff adds a share of the
			// original, not compounding: 200 with buffs of 10 and 20 gives 200 + 20 + 40 = 260.
			int original = score.amount;
			for(int i = 0;i<passiveSkillID.Count;i++){
				int id = passiveSkillID [i];
				IBuff buff = buffDic.getBuffById (id);
				BuffTypeID type = (BuffTypeID)buff.buff_type;
				if(type == BuffTypeID.ADD_SCORE && score.amount > 0){
					int temp = original;
					// Buff 10006 takes the activity rate instead of param_1 while the current
					// level lies in an active activity range.
					if (buff.id == 10006 && GetAddScoreStatus (levelList.currentLevelIndex)) {
						score.amount += temp * activity.addScoreRate / BASE;
					} else {
						score.amount += temp * buff.param_1/BASE;
					}
				}
			}
		}

		/// <summary>
		/// True only when the activity score bonus is on and levelNum falls inside any pair, with
		/// both ends inclusive: a pair (10, 20) matches levels 10 and 20.
		/// </summary>
		private bool GetAddScoreStatus(int levelNum){
			bool rs = false;
			if (activity.addScore == true) {
				foreach (KeyValuePair<int,int> rules in activity.addScoreLevelPairs) {
					if (levelNum >= rules.Key && levelNum <= rules.Value) {
						rs = true;
						break;
					}
				}
			}
			return rs;
		}

		/// <summary>
		/// Computes the same per-buff bonus as AddScore but returns it without touching a score and
		/// always uses param_1; e.g. 150 with a 20 buff returns 180, and zero or negative input
		/// comes back unchanged.
		/// </summary>
		public int GetRTScore(int oldValue){
			int rs = oldValue;
			for(int i = 0;i < passiveSkillID.Count;i++){
				int id = passiveSkillID [i];
				IBuff buff = buffDic.getBuffById (id);
				BuffTypeID type = (BuffTypeID)buff.buff_type;

				if (type == BuffTypeID.ADD_SCORE && oldValue > 0) {
					rs += oldValue * buff.param_1 / BASE;;
				}
			}
			return rs;
		}

		public void InitCharge(ICompanion companion){
			for(int i =0 ; i < passiveSkillID.Count;i++){
				int skillID = passiveSkillID [i];
				IBuff buff = buffDic.getBuffById (skillID);
				int chargeValue = 0;
				BuffTypeID type = (BuffTypeID)buff.buff_type;
				switch (type) {
				// Both charge types give the same head start of requiredCharge * param_1 / 100,
				// skipped when the companion is already Ready; the state is set to Charging before
				// Charge is called.
				case BuffTypeID.INIT_SKILL_CHARGE:
					chargeValue = buff.param_1;
					if (chargeValue > 0 && companion.state != CompanionState.Ready) {
						float v = companion.requiredCharge * chargeValue / BASE;
						companion.state = CompanionState.Charging;
						companion.Charge (v);
					}
					break;
				case BuffTypeID.INIT_SKILL_CHARGE_AND_SPEED_UP:
					chargeValue = buff.param_1;
					if (chargeValue > 0 && companion.state != CompanionState.Ready) {
						float v = companion.requiredCharge * chargeValue / BASE;
						companion.state = CompanionState.Charging;
						companion.Charge (v);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Returns only the extra charge, not chargeNum plus it: chargeNum 10 with a 30 buff gives
		/// 3, and with no matching buff 0.
		/// </summary>
		public float AddCharge(float chargeNum){
			float changeValue = 0;
			for(int i = 0;i < passiveSkillID.Count;i++){
				int id = passiveSkillID [i];
				IBuff buff = buffDic.getBuffById (id);
				int chargeValue = 0;
				BuffTypeID type = (BuffTypeID)buff.buff_type;
				// INIT_SKILL_CHARGE_AND_SPEED_UP appears both here and in InitCharge, so it gives
				// an initial charge and also raises later gains.
				if (type == BuffTypeID.ADD_SKILL_CHARGE || type == BuffTypeID.INIT_SKILL_CHARGE_AND_SPEED_UP) {
					chargeValue = buff.param_1;
					if (chargeValue > 0) {
						changeValue += chargeNum * chargeValue / BASE;
					}
				}
			}
			return changeValue;
		}

		public void UpdateBossAtStart(IBoard board, IBoss boss, IObjectives objectives){
			for(int i = 0;i<passiveSkillID.Count;i++){
				int id = passiveSkillID [i];
				IBuff buff = buffDic.getBuffById (id);
				BuffTypeID type = (BuffTypeID)buff.buff_type;
				if (type == BuffTypeID.BOSS_DAMAGE_AT_START) {
					BossDamageAtStart (objectives, buff);
				}
			}
		}

		/// <summary>
		/// Each ADD_BOSS_HURT buff adds its own share of damage to the Boss objective and one
		/// BossHit.
		/// </summary>
		public void UpdateBoss(IObjectives objectives, int damage){
			for (int i = 0; i < passiveSkillID.Count; i++) {
				int id = passiveSkillID [i];
				IBuff buff = buffDic.getBuffById (id);
				BuffTypeID type = (BuffTypeID)buff.buff_type;
				if (type == BuffTypeID.ADD_BOSS_HURT) {
					AddBossHurt (objectives, damage, buff);
				}
			}
		}

		/// <summary>
		/// Finds the first item carrying BossPivot and, when a boss exists, queues a zero-hitpoint
		/// stunned event on it timed after that item, storing param_2 as STUNNED_NUM.
		/// </summary>
		private void BossStunnedAtStart(IBoard board, IBoss boss, IBuff buff){
			Entity lastItem = board.FindFirstItemWithComponent (LayerId.Items, CId.BossPivot);
			if (lastItem != null && boss.currentBoss != null) {
				ItemEvents.Event addEvent = AddItemEventDamage (boss, boss.currentBoss, lastItem, 0, 0);
				boss.isStunned = true;
				addEvent.options ["STUNNED_NUM"] = buff.param_2;
			}
		}

		/// <summary>
		/// Adds a component to item if needed and appends a HitpointsChanged event flagged stunned
		/// and delayed by delayItem; the event is returned so callers can add more options.
		/// </summary>
		private ItemEvents.Event AddItemEventDamage(IBoss boss, Entity item, Entity delayItem, int hitpoints,int hitpointsStart){
			boss.isStunned = true;
			ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);

			ItemEvents.Event e = new ItemEvents.Event{
				id = ItemEventId.HitpointsChanged
			};
			e.options ["hitpointsStart"] = hitpointsStart;
			e.options ["hitpoints"] = hitpoints;
			e.options ["stunned"] = true;
			e.AddBaseDelay (delayItem);
			itemEvents.events.Add (e);
			return e;
		}

		/// <summary>
		/// 一开始使得Boss扣除血值
		/// </summary>
		/// <param name="objectives">Objectives.</param>
		/// <param name="buff">Buff.</param>
		private void BossDamageAtStart(IObjectives objectives,IBuff buff){
			// Acts only when the level names a boss and the config has it; e.g. 1000 hitpoints
			// with param_2 25 adds 250 to the Boss objective plus one BossHit.
			ILevel stat = levelList.level;

			if (!string.IsNullOrEmpty (stat.bossName)) {
				BossData bossWinCon = gameConfig.GetBoss (stat.bossName);
				if (bossWinCon != null) {
					// The keys are copied before the loop; since dictionary keys are unique, the
					// Boss entry matches at most once.
					List<ItemTypeId> clone = new List<ItemTypeId> (stat.typeWinningConditions.Keys);
					foreach (ItemTypeId _item in clone) {
						if (_item == ItemTypeId.Boss) {
							int value = bossWinCon.hitpoints * buff.param_2 / BASE;
							objectives.AddType (ItemTypeId.Boss, value);
							objectives.AddType (ItemTypeId.BossHit, 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// 增加伤害
		/// </summary>
		/// <param name="damage"></param>
		/// <param name="buff"></param>
		private void AddBossHurt(IObjectives objectives, int damage, IBuff buff){
			// Converting to float keeps fractions: damage 7 with param_1 50 adds 3.5, where
			// integer division would give 3.
			float autoDamage = damage;
			objectives.AddTypeFloat (ItemTypeId.Boss, buff.param_1 * autoDamage / BASE);
			objectives.AddType (ItemTypeId.BossHit, 1);
		}

		/// <summary>
		/// Creates an empty item on the Items layer; for INIT_BOMB it seeds param_3 at the fixed
		/// index GetIndex(3, 14), then tags the entity for replacement at the end of the turn with
		/// replaceIndex 101.
		/// </summary>
		public void OnInitItemNextStep(int buffID){
			Entity entity = entityCache.CreateEntity ();
			itemFactory.InitEmptyItem (entity, 0, LayerId.Items);

			IBuff buff = buffDic.getBuffById (buffID);
			BuffTypeID type = (BuffTypeID)buff.buff_type;
			if (type == BuffTypeID.INIT_BOMB) {
				string buffData = buff.param_3;
				BoardPosition bp = entity.GetComponent<BoardPosition> (CId.BoardPosition);
				_initItemSignal.Dispatch (entity, buffData, _board.GetIndex(3, 14), new InitItemOptionsVO{ initFromLevelData = true });
			}

			entity.AddComponent (CId.Companion_Skill_Add);
			var waitForEndTurnToReplace = entity.AddComponent<WaitForEndTurnToReplace> (CId.WaitForEndTurnToReplace);
			waitForEndTurnToReplace.replaceIndex = 101;
		}
	}
}
