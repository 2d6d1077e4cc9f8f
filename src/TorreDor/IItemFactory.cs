/*
 * Board item initialiser contract. Every method receives an Entity the caller supplies and sets it
 * up as one kind of field, cover, gem, special piece or obstacle, so obtaining an entity and
 * initialising it are separate steps. All but two methods also take the board index of the item.
 * Methods differ in their extra inputs: a ColorId for coloured pieces, a type string, an
 * initFromLevelData flag, optional hit points or options, a direction, or a round count for
 * countdown pieces.
 */
using Entitas;
using UnityEngine;

namespace TorreDor
{
    public interface IItemFactory
    {
		/// <summary>
		/// Takes a LayerId, as InitNoneItem does, so the caller names the layer the item belongs
		/// to.
		/// </summary>
		void InitEmptyItem(Entity item, int index, LayerId layerId);

		/// <summary>
		/// Takes the kind as a string rather than a typed id, along with the caller's
		/// initFromLevelData flag.
		/// </summary>
		void InitField(Entity item, string type, int index, bool initFromLevelData);

        void InitPipeField(Entity item, int index);

		void InitCover(Entity item, string type, int index, bool initFromLevelData);

		/// <summary>
		/// hitpoints defaults to 1 here and in every other initialiser that declares it, so callers
		/// that omit it pass 1.
		/// </summary>
		void InitBackgroundField(Entity item, int index, bool initFromLevelData, int hitpoints = 1);

		void InitCreatorFields(Entity item, int index, bool initFromLevelData, int hitpoints = 1);

		void InitEmptyField(Entity item, int index);

		void InitExitField(Entity item, int index);

		void InitNormalField(Entity item, int index);

		void InitSwitcherField(Entity item, int index);

		void InitConverterCover(Entity item, int index);

		void InitNormalGem(Entity item, int index, ColorId colorId);

		void InitWindowGem(Entity item, int index);

		void InitBlockingGem(Entity item, int index);

        void InitGlue(Entity item, int index);

        void InitSpawningField(Entity item, int index);

		void InitDirtGem(Entity item, int index, bool initFromLevelData, int hitpoints = 1);

		/// <summary>
		/// The dropping item initialisers take an ItemTypeId, and the treasure box variant also
		/// takes a boxId.
		/// </summary>
		void InitDroppingItem (Entity item, int index, ItemTypeId typeId);
        void InitEventDroppingItem (Entity item, int index, ItemTypeId typeId);
        void InitTreasureBoxDroppingItem (Entity item, int index, int boxId, ItemTypeId typeId);

        void InitLayeredItem(Entity item, int index, bool initFromLevelData, int hitpoints = 1);

        void InitIcanItem(Entity item, int index, bool initFromLevelData, int hitpoints = 1);

        void InitViralFactoryItem(Entity item, int index);

        void InitViralItem(Entity item, int index);

        /// <summary>
        /// From here the cover initialisers take an optional options string after hitpoints.
        /// </summary>
        void InitCagedCover(Entity item, int index, bool initFromLevelData, int hitpoints = 1, string options = "");

        void InitNetFactoryCover(Entity item, int index, bool initFromLevelData, int hitpoints = 1, string options = "");

        void InitNetCover(Entity item, int index, bool initFromLevelData, int hitpoints = 1, string options = "");

        void InitTapeCover(Entity item, int index, bool initFromLevelData, int hitpoints = 1, string options = "");

        /// <summary>
        /// The bomb, bullet, rainbow and skill initialisers that follow take only the entity and
        /// the index.
        /// </summary>
        void InitBomb(Entity item, int index);
        void InitSkillBombOne(Entity item, int index);

        void InitSkillBomb(Entity item, int index);

        void InitSkillCrossLine(Entity item, int index);

        void InitSkillDoubleBomb(Entity item, int index);

        void InitSkillDDBomb(Entity item, int index);

        void InitBullet(Entity item, int index);

        void InitRainbow(Entity item, int index);

        void InitBulletBomb(Entity item, int index);

        void InitBulletStar(Entity item, int index);

        void InitDoubleBomb(Entity item, int index);

        void InitDoubleRainbow(Entity item, int index);

        void InitRainBomb(Entity item, int index);

        void InitRainBullet(Entity item, int index);

		void InitColumnBursterEffect(Entity item, int index);

        void InitTutorialCover(Entity item, int index);

        void InitNoneItem(Entity item, int index, LayerId layerId);

        void InitTutorial(Entity item, string type, int index);

        void InitCompanionColorCollect(Entity item, int index);

        /// <summary>
        /// Climbers take a ColorId, just as normal gems do.
        /// </summary>
        void InitClimber(Entity item, int index, ColorId colorId);

        void InitSpawnClimberCover(Entity item, int index);

        /// <summary>
        /// These two boost item initialisers are the only methods here with no index parameter.
        /// </summary>
        void InitBoostItem(Entity item);
        void InitBoostItem_5(Entity item);

        void InitBoss(Entity item, int index);

        void InitBossPart(Entity item, int index);

		void InitTreasureBox(Entity item, int index);

		void InitTreasureBoxPart(Entity item, int index);

		/// <summary>
		/// colorCount defaults to 6 when callers omit it.
		/// </summary>
		void InitWheel(Entity item, int index, bool initFromLevelData, int colorCount=6);

		void InitBlackHole(Entity item, int index);

		void InitSmallBlackHole(Entity item, int index);

		void InitSnake(Entity item, int index);

		/// <summary>
		/// Cannon and cleaner take a rotating flag, and cleaner and cannon gem also take an integer
		/// direction.
		/// </summary>
		void InitCannon(Entity item, int index, bool rotating);

		void InitStone(Entity item, int index);

		void InitStoneBomb(Entity item, int index);

		void InitCleaner(Entity item, int index, bool rotating, int direction);

		void InitCannonGem(Entity item, int index, ColorId colorId, int direction);

		void InitKey(Entity item, int index, ColorId colorId);

		void InitLock(Entity item, int index, bool initFromLevelData);

		void InitQuestionGem(Entity item, int index, ColorId colorId);

		void InitQuestionBox(Entity item, int index, ColorId colorId);

        void InitTravelQuestionBox(Entity item, int index, ColorId colorId);

        void InitHalloweenQuestionBox(Entity item, int index, ColorId colorId);

        void InitColorGiftBox(Entity item, int index, ColorId colorId);

        void InitPumpkinBox(Entity item, int index, string icon);

		/// <summary>
		/// Colour specials come in two forms: these take only a ColorId, and the WithSprite forms
		/// below add a sprite id string.
		/// </summary>
		void InitColorBomb(Entity item, int index, ColorId colorId);

		void InitColorBullet(Entity item, int index, ColorId colorId);

		void InitColorStar(Entity item, int index, ColorId colorId);

		void InitColorTribullet(Entity item, int index, ColorId colorId);

		void InitColorRainbow(Entity item, int index, ColorId colorId);

		/// <summary>
		/// The countdown initialisers take a roundCount. Most also take a type string, but
		/// InitCountDownAddMove takes its type as a list of integers.
		/// </summary>
		void InitCountDownStoneBomb(Entity item, int index, string type, int roundCount);

		void InitCountDownRainbow(Entity item, int index, string type, int roundCount);

		void InitCountDownAddMove(Entity item, int index, System.Collections.Generic.List<int> type, int roundCount);

		/// <summary>
		/// Takes a count and a type string instead of hit points.
		/// </summary>
		void InitTwiceHitBox(Entity item, int index, int count, string type);

		void InitCountdownClimberBomb(Entity item, int index, string type, int roundCount);

		void InitCountDownBomb(Entity item, int index, string type, int roundCount);

        void InitColorBombWithSprite(Entity item, int index, ColorId colorId, string spriteID);

        void InitColorBulletWithSprite(Entity item, int index, ColorId colorId, string spriteID);

        void InitColorStarWithSprite(Entity item, int index, ColorId colorId, string spriteID);

        void InitColorTribulletWithSprite(Entity item, int index, ColorId colorId, string spriteID);

        void InitColorRainbowWithSprite(Entity item, int index, ColorId colorId, string spriteID);

        /// <summary>
        /// Takes a moves count plus the initFromLevelData flag.
        /// </summary>
        void InitAddMoves(Entity item, int index, int moves, bool initFromLevelData);

        void InitCannonCountDownBomb(Entity item, int index, ColorId colorId, int direction, int roundCount);

        /// <summary>
        /// This is the only initialiser where initFromLevelData is optional; it defaults to false.
        /// </summary>
        void InitSkillIceCream(Entity item, int index, bool initFromLevelData = false, int hitpoints = 1);

        void InitElementBottle(Entity item, int index, bool initFromLevelData);

        void InitSpawnItemChangeType(Entity item, int index, ColorId colorId);

        /// <summary>
        /// Takes the bomb ids as a single string along with a ColorId.
        /// </summary>
        void InitSpawnChangeTypeBomb(Entity item, int index, string bombIds, ColorId colorId);
	}
}
