/*
 * Victory screen contract. The view raises events for its buttons and sounds. Its presenter fills
 * it through write-only texts and Set methods for stars, score, awards, objectives, mini-level and
 * serial progress. Through IWireableView, IMediatableView and IObjectivesView it also carries
 * their members.
 */
using System;
using System.Collections.Generic;

namespace TorreDor
{
    public interface IVictoryView : IWireableView, Alsanor.Strange.Mediators.IMediatableView, IObjectivesView
    {
        event Action onNext;
        event Action onRetry;
        event Action onQuit;
        event Action onScreenShot;
        /// <summary>
        /// playStarAudio passes an int, the only event here that carries a value.
        /// </summary>
        event Action<int> playStarAudio;
        event Action playVictorySound;
        event Action onMiniQuit;
        event Action onSerialRePre;
        event Action onSerialBoxPre;

        #region outside visiable component

        /// <summary>
        /// These texts are write-only, so the view cannot be asked what it shows.
        /// </summary>
        string titleText { set; }
        string awardTitleText { set; }

        string toysScoreUpAvatar { set; }

        string themeScoreUpAvatar { set; }

        void SetAwardType(LevelType.TypeID typeID);

        int currentFightAvatar{ get; set; }

        #endregion

        #region progress populate methods

        void SetStars(int value, bool animate);

        /// <summary>
        /// The prefix and thousands separator are passed apart from the value, so formatting
        /// choices stay with the caller. stars comes along in the same call.
        /// </summary>
        void SetScore(int value, string prefixText, string thousandsSeparator, bool animate,int stars);

        void SetHappinessScore(int happinessScore, string thousandsSeparator);

        void SetRefillBadge(bool visible);

        void SetShareButton(bool visible);

        /// <summary>
        /// Six values in one call: two coin amounts, energy, an avatar id, a heart flag and a heart
        /// count.
        /// </summary>
        void SetAward(int coin, int coinEx, int energy, int avatarID, bool showAvatarHeart, int heart);

        void SetStr(string title, string desc);

        void InitIcons (IList<ObjectiveProgress> progress);

        void SetMiniLevelsProgress (List<int> states);

        void SetLevelNum (int currLevel, List<int> checkList, bool isLastLevel, bool forceHide);

        void SetNextCorner (string pic, string desc, float progress, bool visible);

        void SetNextAvatar (string pic, string desc);

        void SetActivity (IActivityConfig activity);

        void SetCoinDouble(bool isCoinDouble);

        void SetEventAward(string coin, string coinEx, string total, string coinIcon);

        void OnEsc();

        void AddTreasureAward(string treasureBox, string treasureIcon, string numLabel, bool isBase, int y);
        void ResetTreasureAwards();

        /// <summary>
        /// Box configs arrive as a Stack, so they come out last-in first-out.
        /// </summary>
        void SetSerialState(int serialCount, bool repre, bool showBox, bool isGoldBox,Stack<SerialVictoryBoxItemConfig> boxConfigIds,Dictionary<string,int> typedic,List<string> icons);

		void HideSerialVic();

        #endregion
    }
}
