/*
 * Sets up the player's helper ability for the level about to start: it stores charge, cancel
 * rules, input mode, help text and move count on the shared companion model, and binds the
 * commands that run when the ability fires. Execute first applies level and settings defaults.
 * ReplaceCompanionSettingWithAvatar then picks one skill: the first passive item on the current
 * fighting avatar, else that character's sidekick if unlocked, else the character's default skill.
 * SetCompanionType writes the chosen skill into level.companionType, companion.skillID and
 * companion.requiredCharge, and Execute then switches on that type to bind activation, post-swap
 * and move-end commands. SetNewCompanionColorSignal is dispatched last, once every field and
 * binding is in place.
 */
using Alsanor.Utils;
using strange.extensions.command.impl;
using System;
using System.Linq;

namespace TorreDor
{
	/// <summary>
	/// StrangeIoC command: the injected properties are filled before Execute runs, and
	/// commandBinder comes from the Command base class, so the bindings made here change what the
	/// companion signals trigger for the rest of the level.
	/// </summary>
	public class InitCompanion : Command
	{
        /// <summary>
        /// Items and sidekicks supply the companion only when their skill_type equals this value;
        /// entries with any other skill_type are skipped during selection.
        /// </summary>
        private const int PassiveSkillType = 1;

		/// <summary>
		/// Supplies avatarData (current fighting avatar and its equipped item ids) and
		/// miniLevelData (which sidekicks are unlocked).
		/// </summary>
		[Inject]
		public IUser user { get; set; }
		
		/// <summary>
		/// Used only to find the current avatar's sidekick id during selection.
		/// </summary>
		[Inject]
		public ICharacterInfoList characterInfoList { get; set; }

        /// <summary>
        /// Used only for the last fallback, reading the avatar's default_skill.
        /// </summary>
        [Inject]
        public ICharacterInfoList avatarInfoList { get; set; }

        /// <summary>
        /// Maps skill ids to skill records; used both while choosing the skill and afterwards in
        /// Execute to read the help text key and param_1.
        /// </summary>
        [Inject]
        public ISkillDic skillDic { get; set;}

        /// <summary>
        /// Resolves the equipped item ids to items so their skill_type and skill_id can be read.
        /// </summary>
        [Inject]
        public IAvatarItemDic itemDic { get; set; }

        [Inject]
        public IRound round { get; set; }

        /// <summary>
        /// companionType here is both read and written: SetCompanionType overwrites it with the
        /// chosen skill's type before Execute switches on it.
        /// </summary>
        [Inject]
        public ILevel level { get; set; }

        [Inject]
        public ILevelList levelList { get; set; }
        
        /// <summary>
        /// Read for cancel threshold and move counts, and written by SetCompanionType for
        /// RowBurster and Snake, so other code reading rowBursterNum or snakeMaxSteps sees this
        /// level's skill values.
        /// </summary>
        [Inject]
        public ISettings settings { get; set; }

        /// <summary>
        /// Shared model that this command fills; later companion commands and UI read its charge,
        /// skill id, input type, keys and move count.
        /// </summary>
        [Inject]
        public ICompanion companion { get; set; }

        /// <summary>
        /// Dispatched once at the end of Execute.
        /// </summary>
        [Inject]
        public SetNewCompanionColorSignal setNewCompanionColor { get; set; }

        /// <summary>
        /// Resolves a sidekick id to its record, whose skill_type and skill_id decide whether it
        /// supplies the companion.
        /// </summary>
        [Inject]
        public IMiniCharDic miniDic { get; set; }
        
        [Inject]
        public IPassiveSkillDataPerRound passiveSkillDataPerRound { get; set; }

        /// <summary>
        /// Order is fixed: defaults first, then skill selection, then reading the chosen skill,
        /// then type-specific bindings, then the dispatch. Reading the skill before selection would
        /// use the previous level's companion.skillID.
        /// </summary>
        public override void Execute()
        {            
            // Floors the charge at 1, so a level value of 0 or a negative one becomes 1;
            // SetCompanionType applies the same floor to the chosen skill's charge.
            companion.requiredCharge = Math.Max(level.companionRequiredCharge, 1);
            // Cancel becomes allowed once the current level index reaches the threshold: with a
            // threshold of 10, index 9 gives false and index 10 gives true.
            companion.isCancelable = levelList.currentLevelIndex >= settings.companionNotCancelableUntil;
            // Tap is the default; only the Matcho case switches the input to Swap.
            companion.inputType = CompanionInputType.Tap;

            // Must run before the skill lookup below, because it sets companion.skillID and
            // level.companionType, which the lookup and the switch depend on.
            ReplaceCompanionSettingWithAvatar();
       
            // The skill picked by the selection step; its user_guide_key becomes the description
            // in every branch, including default.
            var skill = skillDic.getSkillByID(companion.skillID);
            string tutorialLocKey = skill.user_guide_key;

            // Each case binds the command for ActivateCompanionSignal. Most also call
            // BindDefaultRoundEndPostSwap; a few instead bind their own post-swap and move-end
            // commands and set a running text and move count, making the ability last several
            // moves.
            switch (level.companionType)
            {
                case CompanionTypeId.ColorChanger:
                    BindCompanionSignal<ActivateColorChangerCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.InstaBomb:                  
                    BindCompanionSignal<ActivateInstaBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceChar:
                    BindCompanionSignal<ReplaceColorBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ActivateBomb:
                    BindCompanionSignal<ActivateSkillBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceBomb:
                    BindCompanionSignal<ReplaceSkillBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceCountDonwStoneBomb:
                    BindCompanionSignal<ReplaceCountDownStoneBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceCountDonwDirtBomb:
                    BindCompanionSignal<ReplaceCountDownDirtBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ActivateSkillAndSpawnColorBomb:
                    BindCompanionSignal<ActivateSkillAndSpawnColorBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceCountDownClimberBomb:
                    BindCompanionSignal<ReplaceCountDownClimberBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;

                case CompanionTypeId.S_ReplaceQuestion:
                    BindCompanionSignal<ReplaceSkillQuestionCompanion_R>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceQuestionTravel:
                    BindCompanionSignal<ReplaceSkillQuestionCompanion_Travel>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplacePumpkinBox:
                    BindCompanionSignal<ReplaceSkillPumpkinBoxCompanion_R>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                // Multi-move variant: it binds bomb-specific post-swap and move-end commands and a
                // fixed length of 3 moves, and reuses the color limiter's singular and plural
                // running text keys.
                case CompanionTypeId.S_ReplaceBomb_R3_S3:
                    BindCompanionSignal<ReplaceSkillBombCompanion_RS>();
                    BindPostSwapCompanionSignal<PostSwapBombCompanion>();
                    BindMoveEndCompanionSignal<MoveEndBombCompanion>();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    SetRunningLocalizationKey("ui_companion_running_color_limiter_singular",
                    "ui_companion_running_color_limiter_plural");
                    SetMovesAmount(3);
                    break;
                case CompanionTypeId.S_ActovateDoubleBomb:
                    BindCompanionSignal<ActivateSkillDoubleBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ActivateDDBomb:
                    BindCompanionSignal<ActivateSkillDDBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceDoubleBomb:
                    BindCompanionSignal<ReplaceSkillDoubleBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ActivateCrossLine:
                    BindCompanionSignal<ActivateSkillCrossLineCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceCrossLine:
                    BindCompanionSignal<ReplaceSkillCrossLineCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ActivateLine:
                    BindCompanionSignal<ActivateSkillLineCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceLine:
                    BindCompanionSignal<ReplaceSkillLineCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                // Same three-move pattern as the bomb variant above, with line-specific post-swap
                // and move-end commands.
                case CompanionTypeId.S_ReplaceLine_S3:
                    BindCompanionSignal<ReplaceSkillLineCompanion_S>();
                    BindPostSwapCompanionSignal<PostSwapLineCompanion>();
                    BindMoveEndCompanionSignal<MoveEndLineCompanion>();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    SetRunningLocalizationKey("ui_companion_running_color_limiter_singular",
                    "ui_companion_running_color_limiter_plural");
                    SetMovesAmount(3);
                    break;
                // Shares its post-swap and move-end commands and its 3-move length with the line
                // variant above; only the activation command differs.
                case CompanionTypeId.S_ReplaceLine_RS:
                    BindCompanionSignal<ReplaceSkillLineCompanion_RS>();
                    BindPostSwapCompanionSignal<PostSwapLineCompanion>();
                    BindMoveEndCompanionSignal<MoveEndLineCompanion>();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    SetRunningLocalizationKey("ui_companion_running_color_limiter_singular",
                    "ui_companion_running_color_limiter_plural");
                    SetMovesAmount(3);
                    break;
                case CompanionTypeId.S_ReplaceTriLine:
                    BindCompanionSignal<ReplaceSkillTriLineCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceRainBomb:
                    BindCompanionSignal<ReplaceSkillRainBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceRainBomb_R:
                    BindCompanionSignal<ReplaceSkillRainBombCompanion_R>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceCliber:
                    BindCompanionSignal<ReplaceSkillClimberCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ActivateCannon_R:
                    BindCompanionSignal<ActivateSkillCannonCompanion_R>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceCannon_S_SpawnColorBomb:
                    BindCompanionSignal<ReplaceCannon_S_SpawnBomb>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ActivateForceBomb:
                    BindCompanionSignal<ActivateSkillForceBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ActivateForceRowBullet:
                    BindCompanionSignal<ActivateSkillForceRowBulletCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ActivateRocket:
                    BindCompanionSignal<ActivateSkillRocketCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.BombClassic:                    
                    BindCompanionSignal<ActivateBombClassicCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.StarDroid:
                    BindCompanionSignal<ActivateStarDroidCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceStarDroid:
                    BindCompanionSignal<ReplaceStarDroidCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.ColorCollect:

                    BindCompanionSignal<ActivateColorCollectCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_Disslve_Green_Gem:
                    BindCompanionSignal<ActivateSkillDissolveGreenCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_Disslve_Lightblue_Gem:
                    BindCompanionSignal<ActivateSkillDissolveLightblueCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_Disslve_Red_Gem:
                    BindCompanionSignal<ActivateSkillDissolveRedCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_Disslve_Yellow_Gem:
                    BindCompanionSignal<ActivateSkillDissolveYellowCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_Dissolve_Blue_Gem:
                    BindCompanionSignal<ActivateSkillDissolveBlueCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                   
                case CompanionTypeId.Magneto:
                    BindCompanionSignal<ActivateMagnetoCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.ColumnBurster:
                    BindCompanionSignal<ActivateColumnBursterCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.RowBurster:
                    BindCompanionSignal<ActivateRowBursterCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                // Length comes from a global setting, so every ColorLimiter companion runs the
                // same number of moves whatever its skill.
                case CompanionTypeId.ColorLimiter:
                    BindCompanionSignal<ActivateColorLimiterCompanion>();
                    BindPostSwapCompanionSignal<PostSwapDefaultCompanion>();
                    BindMoveEndCompanionSignal<MoveEndColorLimiterCompanion>();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    SetRunningLocalizationKey("ui_companion_running_color_limiter_singular", "ui_companion_running_color_limiter_plural");
                    SetMovesAmount(settings.colorLimiterCompanionMovesActive);
                    break;
                // Avatar version of the color limiter: the move count comes from the chosen
                // skill's param_1, so different skills can run for different lengths. For example,
                // param_1 = 4 gives movesAmount 4.
                case CompanionTypeId.S_ColorLimiter:
                    BindCompanionSignal<ActivateColorLimiterCompanionByAvatar>();
                    BindPostSwapCompanionSignal<PostSwapDefaultCompanion>();
                    BindMoveEndCompanionSignal<MoveEndColorLimiterCompanionByAvatar>();

                    SetDescriptionLocalizationKey(tutorialLocKey);
                    SetRunningLocalizationKey("ui_companion_running_color_limiter_singular", "ui_companion_running_color_limiter_plural");
                    SetMovesAmount(skill.param_1);
                    break;
                // The only case that changes companion.inputType, to Swap, and the only one using
                // Matcho-specific post-swap handling, with its length taken from settings.
                case CompanionTypeId.Matcho:
                    BindCompanionSignal<ActivateMatchoCompanion>();
                    BindPostSwapCompanionSignal<PostSwapMatchoCompanion>();
                    BindMoveEndCompanionSignal<MoveEndCompanion>();                    
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    SetRunningLocalizationKey("ui_companion_running_matcho_singular", "ui_companion_running_matcho_plural");
                    SetMovesAmount(settings.matchoCompanionMovesActive);
                    companion.inputType = CompanionInputType.Swap;
                    break;
                case CompanionTypeId.Snake:
                    BindCompanionSignal<ActivateSnakeCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.Snake_Up_Down:
                    BindCompanionSignal<ActivateSnakeUpDownCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_BombBoss:
                    BindCompanionSignal<ActivateSkillBombBossCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceRoundBlueGem:                    
                    BindCompanionSignal<ReplaceRoundGemCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceColumnBlueGem:
                    BindCompanionSignal<ReplaceColomnGemCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                
                // Both rocket type ids bind the same activation command and the same end-of-move
                // handling; nothing in this switch tells them apart.
                case CompanionTypeId.S_ActivateForceRocket:
                    BindCompanionSignal<ActivateForceRocketCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ActivateForceRocket_5:
                    BindCompanionSignal<ActivateForceRocketCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;

                case CompanionTypeId.S_ActivateSuperBlackHole:
                    BindCompanionSignal<ActivateSkillSuperForceBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ActivateSkillHHalloweenColorQuestionBox:
                    BindCompanionSignal<ReplaceSkillQuestionCompanion_Halloween>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                //xmas
                case CompanionTypeId.S_Christmas_RoundBomb:
                    BindCompanionSignal<RandomSkillRoundBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_Christmas_LineBomb:
                    BindCompanionSignal<RandomSkillLineBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_Christmas_Rocket:
                    BindCompanionSignal<RandomSkillRocketCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_Christmas_Snake:
                    BindCompanionSignal<RandomSkillSnaketCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_Christmas_RainBomb:
                    BindCompanionSignal<RandomSkillRainBombCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceRandomBombActivity:
                    BindCompanionSignal<RandomBombTypeCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;

                case CompanionTypeId.S_ActivateSkillAndSpawnAddMove:
                    BindCompanionSignal<ActivateSkillAndSpawnAddMoveCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;

                case CompanionTypeId.S_DisslveGemAndSpawnColorBomb:
                    BindCompanionSignal<ActivateSkillDissolveColorAndSpawnColorBomb>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;

                case CompanionTypeId.S_ReplaceIceAndSpawnBomb:
                    BindCompanionSignal<ReplaceIceAndSpawnBomb>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceGiftBoxSpawnBomb:
                    BindCompanionSignal<ReplaceGiftBoxSpawnBomb>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;

                case CompanionTypeId.S_ReplaceColorSpawnAddMove:
                    BindCompanionSignal<ReplaceColorAndSpawnAddMoveCompanion>();                    
                    // The skill's param_1 is turned into decimal text and parsed by
                    // EnumUtils.ParseEnum into a ColorId, stored on the companion for the
                    // activation command. For example, param_1 = 2 is parsed from "2".
                    int recInt = skill.param_1;
                    ColorId color = EnumUtils.ParseEnum<ColorId>(recInt.ToString());
                    companion.skillAvatarColor = color;
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;

                case CompanionTypeId.S_ReplaceColorGiftBoxSpawnBomb:
                    BindCompanionSignal<ReplaceColorGiftBoxSpawnBomb>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
                case CompanionTypeId.S_ReplaceCountDoneRainbowBomb:
                    BindCompanionSignal<ReplaceCountDownRainbowCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;

                case CompanionTypeId.S_ReplaceCountDownAddMove:
                    BindCompanionSignal<ReplaceCountDownAddMoveCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;

                case CompanionTypeId.S_ReplaceTwiceHitBox:
                    BindCompanionSignal<ReplaceTwiceHitBoxCompanion>();
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;

                // Any type not listed falls here. The required charge becomes Int32.MaxValue,
                // which replaces the value from SetCompanionType, so no smaller accumulated charge
                // reaches it.
                default:
                    BindCompanionSignal<ActivateDefaultCompanion>();
                    companion.requiredCharge = Int32.MaxValue;
                    BindDefaultRoundEndPostSwap();
                    SetDescriptionLocalizationKey(tutorialLocKey);
                    break;
            }
            // Dispatched after all fields and bindings are set, so anything reacting to it sees
            // this level's final companion state.
            setNewCompanionColor.Dispatch();
        }

        /// <summary>
        /// Picks the skill in strict priority order, and exactly one SetCompanionType call happens
        /// on each path. Equipped items come first, then the unlocked sidekick, then the avatar's
        /// default skill. findInAvatar records whether an earlier stage already chose, so later
        /// stages are skipped.
        /// </summary>
        private void ReplaceCompanionSettingWithAvatar()
        {
            bool findInAvatar = false;
            // Item ids equipped on the avatar currently chosen to fight; the same avatar id is
            // used by all three stages.
            var itemArray = user.avatarData.GetItemIDOfAvatar(user.avatarData.currentFightAvatarID);

            for (int i = 0; i < itemArray.Count; i++)
            {
                int itemID = itemArray[i];

                IAvatarItem item = itemDic.GetAvatarItemByID(itemID);

                // The first matching item in list order wins; the break stops the loop, so later
                // passive items never override it.
                if (item.skill_type == PassiveSkillType)
                {                
                    var skill = skillDic.getSkillByID(item.skill_id);
                    SetCompanionType(skill);
                    findInAvatar = true;
                    // Leaving the loop here keeps a second SetCompanionType call from replacing
                    // the values just written.
                    break;
                }
            }

            // Sidekick stage: runs only when no equipped item qualified, and only if isMapMiniGot
            // reports the character's sidekick as obtained.
            if (!findInAvatar)
            {
                ICharacterInfo character = characterInfoList.GetCharacterByID(user.avatarData.currentFightAvatarID);
                if(user.miniLevelData.isMapMiniGot(character.miniChar))
                {
                    IMiniChar miniChar = miniDic.getMiniCharByID(character.miniChar);
                    // A sidekick with a different skill_type leaves findInAvatar false, so
                    // selection still falls through to the default skill.
                    if (miniChar.skill_type == PassiveSkillType)
                    {
                        var skill = skillDic.getSkillByID(miniChar.skill_id);
                        SetCompanionType(skill);
                        findInAvatar = true;
                    }
                }
            }

            // Final fallback with no condition, so the selection always ends with some skill
            // applied; this lookup uses avatarInfoList rather than characterInfoList.
            if (!findInAvatar)
            {
                ICharacterInfo character = avatarInfoList.GetCharacterByID(user.avatarData.currentFightAvatarID);
                var skill = skillDic.getSkillByID(character.default_skill);
                SetCompanionType(skill);
            }
        }

        /// <summary>
        /// Copies the chosen skill into the shared state: skill_type cast to CompanionTypeId
        /// becomes the level's companion type, and the id and floored charge go to the companion.
        /// Charge 0 becomes 1, and charge 5 stays 5.
        /// </summary>
        private void SetCompanionType(ISkill skill)
        {
            level.companionType = (CompanionTypeId)skill.skill_type;
            companion.skillID = skill.id;
            companion.requiredCharge = Math.Max(skill.charge, 1);

            // Only these two types push param_1 into global settings; every other type leaves
            // settings untouched here. Those that use param_1 read it later in Execute through
            // companion.skillID.
            switch ((CompanionTypeId)level.companionType)
            {
                case CompanionTypeId.RowBurster:
                    settings.rowBursterNum = skill.param_1;
                    break;
                case CompanionTypeId.Snake:
                    settings.snakeMaxSteps = skill.param_1;
                    break;
            }
        }

        /// <summary>
        /// Pair used by most cases: the generic post-swap and move-end commands, for abilities that
        /// end when activated rather than running over several moves.
        /// </summary>
        private void BindDefaultRoundEndPostSwap()
        {
            BindPostSwapCompanionSignal<PostSwapDefaultCompanion>();
            BindMoveEndCompanionSignal<MoveEndDefaultCompanion>();
        }

        /// <summary>
        /// Pooled lets StrangeIoC reuse command instances. Weak marks the binding as replaceable,
        /// so binding the same signal again in a later level supplants this command instead of
        /// adding to it.
        /// </summary>
        private void BindCompanionSignal<TCommand>()
        {
            commandBinder.Bind<ActivateCompanionSignal>().To<TCommand>().Pooled().Weak();
        }

        /// <summary>
        /// Same binding rules as above, for the signal handled after a swap.
        /// </summary>
        private void BindPostSwapCompanionSignal<TCommand>()
        {
            commandBinder.Bind<PostSwapCompanionSignal>().To<TCommand>().Pooled().Weak();
        }

        /// <summary>
        /// Same binding rules as above, for the signal handled when a move ends.
        /// </summary>
        private void BindMoveEndCompanionSignal<TCommand>()
        {
            commandBinder.Bind<MoveEndCompanionSignal>().To<TCommand>().Pooled().Weak();
        }

        /// <summary>
        /// Sets the help text key; every branch passes the chosen skill's user_guide_key.
        /// </summary>
        private void SetDescriptionLocalizationKey(string key)
        {
            companion.descriptionLocalizationKey = key;
        }

        /// <summary>
        /// Stores the singular and plural keys together in one LocalizationKey; only the multi-move
        /// cases call this, so for other types any earlier value on the companion is left as it
        /// was.
        /// </summary>
        private void SetRunningLocalizationKey(string singular, string plural)
        {
            companion.runningLocalizationKey = new LocalizationService.LocalizationKey(singular, plural);
        }

        /// <summary>
        /// Number of moves a multi-move ability stays running; the single-use cases never call
        /// this, so they leave any earlier value unchanged.
        /// </summary>
        private void SetMovesAmount(int movesAmount)
        {
            companion.movesAmount = movesAmount;
        }

    }
}
