/*
 * Keeps the state that screens share: one UIState creates one instance of each nested state class
 * in its constructor and adds a few loose flags and counters. Most nested classes are plain
 * holders whose Reset restores the constructor defaults. Three carry logic: SerialLevel tracks
 * per-day clear flags for level series, keyed by the local date, and syncs them with the user
 * model; VictoryView totals per-color counts for a level and keeps per-move maxima; ShopAddSprite
 * shows HUD buttons and re-enables their colliders after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorreDor;
using Alsanor.ThreadSafe;
/// <summary>
/// Callers see the nested states through getters only; rename, eventCornerLevel, serialVicCount and
/// addSprite are the only members they may replace.
/// </summary>
public interface IUIState
{
    UIState.SNSShareState snsShareState
    {
        get;

    }

    UIState.WorldMap worldMap
    {
        get;
    }

    UIState.GachaState gachaState
    {
        get;
    }

    UIState.AvatarState avatarState
    {
        get;
    }

    UIState.DefeatView defeatViewState
    {
        get;
    }

    UIState.RankState rankState
    {
        get;
    }

    bool rename
    {
        get;
        set;
    }

    int eventCornerLevel
    {
        get;
        set;
    }

    UIState.VictoryView victoryView
    {
        get;
    }

    UIState.UnlockLevel unlockLevel
    {
        get;
    }

    UIState.Game gameState
    {
        get;
    }
    UIState.PopupComplete popupComplete
    {
        get;
    }
    UIState.IdentityConflictState identityConflictState 
    {
        get;
     }
	UIState.SerialLevel serialLevel
	{
		get;
	}
	int serialVicCount
	{
		get;
		set;
	}

	UIState.UniteLinkMission uniteLinkMission {
		get;
	}

	UIState.ShopAddSprite addSprite
	{
		get;
		set;
	}
}

namespace TorreDor
{
    public class UIState : IUIState
    {
        public UIState.WorldMap worldMap
        {
            get;
            private set;
        }

        public UIState.GachaState gachaState
        {
            get;
            private set;
        }

        public UIState.AvatarState avatarState
        {
            get;
            private set;
        }

        public UIState.IdentityConflictState identityConflictState
        {
            get;
            private set;
        }

        public UIState.DefeatView defeatViewState
        {
            get;
            private set;
        }

        public UIState.UnlockLevel unlockLevel
        {
            get;
            private set;
        }

        public UIState.VictoryView victoryView
        {
            get;
            private set;
        }
        public UIState.SNSShareState snsShareState
        {
            get;
            private set;
        }

        public UIState.RankState rankState
        {
            get;
            private set;
        }

        public UIState.Game gameState
        {
            get;
            private set;
        }

        public UIState.PopupComplete popupComplete
        {
            get;
            private set;
        }

		public UIState.SerialLevel serialLevel
		{
			get;
			private set;
		}

		public UIState.UniteLinkMission uniteLinkMission {
			get;
			private set;
		}
        public UIState.ShopAddSprite addSprite
        {
            get;
            set;
        }
        public bool rename
        {
            get;
            set;
        }

        public int eventCornerLevel
        {
            get;
            set;
        }

		public int serialVicCount
		{
			get;
			set;
		}

        /// <summary>
        /// Every nested state is created here, so no getter returns null after construction.
        /// addSprite, though, starts with unassigned GameObject fields, and these must be set
        /// before SetAddSpriteActive is used.
        /// </summary>
        public UIState()
        {
            worldMap = new WorldMap();
            gachaState = new GachaState();
            avatarState = new AvatarState();
            identityConflictState = new IdentityConflictState();
            defeatViewState = new DefeatView();
            unlockLevel = new UnlockLevel();
            victoryView = new VictoryView();
            snsShareState = new SNSShareState();
            rankState = new RankState();
            gameState = new Game();
            popupComplete = new PopupComplete();
			serialLevel = new SerialLevel();
			uniteLinkMission = new UniteLinkMission ();
            rename = false;
            eventCornerLevel = 0;
			serialVicCount = 0;
            addSprite = new ShopAddSprite();
        }


		public class AvatarState {
			public List<int> getNewAvatarID { get; set; }

			public int recommandAvatarID{ get; set; }

			public bool isCancel{ get; set; }

			public int currentLevelIndex { get; set; }

			public AvatarState() {
				getNewAvatarID = new List<int> ();
				recommandAvatarID = 0;
				isCancel = true;
				currentLevelIndex = 0;
			}
		}

		public class DefeatView {
			public LossReasonId lossReason;

			public DefeatView()
			{
				lossReason = LossReasonId.None;
			}
		}

		public class GachaState {
			public int newItemID { get; set; }

			public GachaState() {
				newItemID = 0;
			}
		}

		public class Game {
			public bool isGameInit { get; set; }

			public Game() {
				Reset ();
			}

			public void Reset() {
				isGameInit = false;
			}
		}

        public class IdentityConflictState
        {
            public Alsanor.Services.Identity.IdentityConflict identityConflict
            {
                get; set;
            }

            public IdentityConflictState()
            {
                identityConflict = null;
            }
        }

        public class PopupComplete {
			public event System.Action eventCorner;
			public List<string> prefixPic = new List<string>();
			/// <summary>
			/// Fires the eventCorner handlers at most once per subscription: after invoking them it
			/// drops every subscriber, so a later call does nothing until something subscribes
			/// again. With no subscribers the call does nothing.
			/// </summary>
			public void ShowEventCorner() {
				if( eventCorner != null) {
					eventCorner ();
					eventCorner = null;
				}
			}
		}

		public class RankState {
			public int rankFriendsNum { get; set; }
			public int inviteFriendsNum { get; set; }

			public RankState() {
				rankFriendsNum = 0;
				inviteFriendsNum = 0;
			}
			public void Reset() {
				rankFriendsNum = 0;
				inviteFriendsNum = 0;
			}
		}

		/// <summary>
		/// Maps a date string in yyyy-MM-dd form to a table of level id and cleared flag. Dates
		/// come from DateTime.Now, so a new key starts at local midnight and earlier days stay in
		/// the map.
		/// </summary>
		public class SerialLevel {
			public Dictionary<string, Dictionary<int, bool>> serialLevelState { get; set; }

			public SerialLevel() {
				serialLevelState = new Dictionary<string, Dictionary<int, bool>> ();
			}

			/// <summary>
			/// Copies the user's saved dictionary into this one. A date already present here is
			/// skipped whole, so that date's levels from the user are not merged in; a new date
			/// gets a fresh table filled from the user's levels.
			/// </summary>
			public void Init() {
				foreach (string dateKey in ModelInstance.Instance.user.GetSerialLevelDic().Keys) {
					if (!serialLevelState.ContainsKey (dateKey)) {
						serialLevelState.Add (dateKey, new Dictionary<int, bool> ());
						foreach (int levelKey in ModelInstance.Instance.user.GetSerialLevelDic()[dateKey].Keys) {
							if (!serialLevelState [dateKey].ContainsKey (levelKey)) {
								serialLevelState [dateKey].Add (levelKey, ModelInstance.Instance.user.GetSerialLevelDic () [dateKey] [levelKey]);
							}
						}
					}
				}
			}
			/// <summary>
			/// Hands this dictionary to the user model; changes made in memory, including the
			/// removals done by GetSerialLevelState, reach the user only through this call.
			/// </summary>
			public void SaveToUser() {
				ModelInstance.Instance.user.SetSerialLevelDic (serialLevelState);
			}
			/// <summary>
			/// Returns the level to play next in a series. Example with levels [101,102,103]: no
			/// entry for today gives 101. Today {101:true,102:true} gives 103, the first level with
			/// no record. Today {101:true,102:false} removes every listed level from today's entry
			/// and gives 101, restarting the series. All three true gives 0. With no entry for
			/// today an empty list throws on levels[0]; with an entry, an empty list returns 0.
			/// </summary>
			public int GetSerialLevelState(List<int> levels) {
				string todayDate = DateTime.Now.ToString ("yyyy-MM-dd");
				Dictionary<int, bool> state;
				if (!serialLevelState.TryGetValue (todayDate, out state)) {
					return levels [0];
				}
				for (int i = 0; i < levels.Count; i++) {
					if (!state.ContainsKey (levels [i])) {
						return levels [i];
					}
					if (!state [levels [i]]) {
						for (int j = 0; j < levels.Count; j++) {
							if (state.ContainsKey (levels [j])) {
								state.Remove (levels [j]);
							}
						}
						return levels [0];
					}
				}
				return 0;
			}
			/// <summary>
			/// Records or overwrites today's flag for one level, creating today's entry on first
			/// use.
			/// </summary>
			public void SetSerialLevelData(int levelId ,bool isClear) {
				string todayDate = DateTime.Now.ToString ("yyyy-MM-dd");
				if(!serialLevelState.ContainsKey(todayDate)) {
					serialLevelState.Add (todayDate, new Dictionary<int, bool> ());
				}
				if (!serialLevelState [todayDate].ContainsKey (levelId)) {
					serialLevelState [todayDate].Add (levelId, isClear);
				} else {
					serialLevelState [todayDate] [levelId] = isClear;
				}
			}
			/// <summary>
			/// Only today's date is consulted; no entry for today, or no record for the level,
			/// gives false.
			/// </summary>
			public bool IsSerialLevelClear(int levelID) {
				string todayDate = DateTime.Now.ToString ("yyyy-MM-dd");
				if (!serialLevelState.ContainsKey (todayDate)) {
					return false;
				}
				if (!serialLevelState [todayDate].ContainsKey (levelID)) {
					return false;
				}
				return serialLevelState [todayDate] [levelID];
			}
			/// <summary>
			/// True unless some date other than today recorded this level as cleared. Today's own
			/// record is ignored, so clearing it again today still counts as first. An empty map
			/// gives true.
			/// </summary>
			public bool IsFirstSerialLevelClear(int levelID) {
				string todayDate = DateTime.Now.ToString ("yyyy-MM-dd");
				foreach (var item in serialLevelState) {
					if (item.Key != todayDate) {
						if (item.Value.ContainsKey (levelID)) {
							if (item.Value [levelID]) {
								return false;
							}
						}
					}
				}
				return true;
			}
			/// <summary>
			/// Every listed level must have a true record under today's date. An empty list returns
			/// true without today's entry ever being checked.
			/// </summary>
			public bool IsSerialLevelAllClear(List<int> levels) {				
				string todayDate = DateTime.Now.ToString ("yyyy-MM-dd");
				foreach (int level in levels) {
					if (!serialLevelState.ContainsKey (todayDate)) {
						return false;
					}
					if (!serialLevelState [todayDate].ContainsKey (level)) {
						return false;
					}
					if (!serialLevelState [todayDate] [level]) {
						return false;
					}
				}
				return true;
			}
		}


        /// <summary>
        /// Holds HUD buttons assigned from outside; their colliders are looked up on each
        /// SetAddSpriteActive call, not at construction.
        /// </summary>
        public class ShopAddSprite
        {
            public GameObject coin;
            public GameObject currency;
            public GameObject energy;
            public GameObject settings;
            public UIPanel appHudPanel;

            private BoxCollider coinCollider;
            private BoxCollider currencyCollider;
            private BoxCollider energyCollider;
            private BoxCollider settingsCollider;

            /// <summary>
            /// Shows or hides all four buttons and always disables their BoxColliders first. When
            /// showing, a coroutine on GlobalSinglton re-enables them after one second, so taps are
            /// ignored during that window. When hiding, they stay disabled, though a coroutine
            /// started by an earlier show still re-enables them when its delay ends. An object
            /// without a BoxCollider makes the collider lines throw.
            /// </summary>
            public void SetAddSpriteActive(bool _active)
            {
                coin.SetActive(_active);
                currency.SetActive(_active);
                energy.SetActive(_active);
                settings.SetActive(_active);

                coinCollider = coin.GetComponent<BoxCollider>();
                currencyCollider = currency.GetComponent<BoxCollider>();
                energyCollider = energy.GetComponent<BoxCollider>();
                settingsCollider = settings.GetComponent<BoxCollider>();

                coinCollider.enabled = false;
                currencyCollider.enabled = false;
                energyCollider.enabled = false;
                settingsCollider.enabled = false;

                if (_active)
                {
                    GlobalSinglton.Instance.StartCoroutine(DelayUnlockButton(1f));
                }
            }

            /// <summary>
            /// Re-enables the cached colliders after _lockTime seconds of scaled game time; it
            /// relies on SetAddSpriteActive having filled the collider fields.
            /// </summary>
            public IEnumerator DelayUnlockButton(float _lockTime = 1f)
            {
                yield return new WaitForSeconds(_lockTime);

                coinCollider.enabled = true;
                currencyCollider.enabled = true;
                energyCollider.enabled = true;
                settingsCollider.enabled = true;
            }
        }

        public class SNSShareState
        {
            public string localSharePicPath = "";
            public string sharedesc = "";
            public string url = "";
            public int pageId = 0;
            public Action<SWorker.SocialWorkerResult> onShareResult = null;
            /// <summary>
            /// The constructor and Reset restore the same empty defaults as the field initializers,
            /// dropping any pending onShareResult callback.
            /// </summary>
            public SNSShareState()
            {
                localSharePicPath = "";
                sharedesc = "";
                url = "";
                pageId = 0;
                onShareResult = null;
            }

            public void Reset()
            {
                localSharePicPath = "";
                sharedesc = "";
                url = "";
                pageId = 0;
                onShareResult = null;
            }


        }

        public class UniteLinkMission
        {
			public IMissionConfig missionConfig;
			public System.Action onCloseMission;
        }

        public class UnlockLevel
		{
			public const int CLOSE = 0;
			public const int NEXT_LEVEL = 1;
			public const int RETRY = 2;

			/// <summary>
			/// state holds one of CLOSE, NEXT_LEVEL or RETRY; Reset returns it to CLOSE with level
			/// 0.
			/// </summary>
			public int currentUnlockLevel { get; set; }
			public int state { get; set; }

			public UnlockLevel()
			{
				Reset();
			}

			public void Reset()
			{
				currentUnlockLevel = 0;
				state = UnlockLevel.CLOSE;
			}
		}

        public class VictoryView
        {


            /// <summary>
            /// Collects one level's results: scores, stars, treasure box ids and three per-color
            /// tallies. These are totals for the whole level, counts for the current move, and the
            /// highest count seen in any single move.
            /// </summary>
            public float happinessScoreUpRate;
            public int happinessScore;
            public int buffScore;
            public int baseScore;
            public int totalScore; 
            public int totalStars;
            private int _maxTotalColorsByOneMove;

            public int eventCurreyCount;
            public bool isNewLevel;

            /// <summary>
            /// Each tally is pre-filled with the six colors. The adders reject other ids with a
            /// logged error, while the readers throw KeyNotFoundException for them.
            /// </summary>
            private Dictionary<ColorId, int> _getColors = new Dictionary<ColorId, int>()
            {
                { ColorId.Color0, 0 },
                { ColorId.Color1, 0 },
                { ColorId.Color2, 0 },
                { ColorId.Color3, 0 },
                { ColorId.Color4, 0 },
                { ColorId.Color5, 0 }
            };
            private Dictionary<ColorId, int> _getColorsByOneMove = new Dictionary<ColorId, int>()
            {
                { ColorId.Color0, 0 },
                { ColorId.Color1, 0 },
                { ColorId.Color2, 0 },
                { ColorId.Color3, 0 },
                { ColorId.Color4, 0 },
                { ColorId.Color5, 0 }
            };
            private Dictionary<ColorId, int> _maxGetColorsByOneMove = new Dictionary<ColorId, int>()
            {
                { ColorId.Color0, 0 },
                { ColorId.Color1, 0 },
                { ColorId.Color2, 0 },
                { ColorId.Color3, 0 },
                { ColorId.Color4, 0 },
                { ColorId.Color5, 0 }
            };

            public Dictionary<int, int> treasureBoxIDs = new Dictionary<int, int> ();
            
            /// <summary>
            /// A method, not a constructor, with the same effect as Reset.
            /// </summary>
            public void DefeatView()
            {
                Reset();
            }

            public void ClearGetColorsByOneMove()
            {
                // Keys are copied to a list first, so values are not written while the
                // dictionary's own Keys are being enumerated.
                var keys = new List<ColorId>(_getColorsByOneMove.Keys);
                for (int i = 0, imax = keys.Count; i < imax; i++)
                {
                    _getColorsByOneMove[keys[i]] = 0;
                }
            }

            public void ClearMaxGetColorsByOneMove()
            {
                var keys = new List<ColorId>(_maxGetColorsByOneMove.Keys);
                for (int i = 0, imax = keys.Count; i < imax; i++)
                {
                    _maxGetColorsByOneMove[keys[i]] = 0;
                }
                _maxTotalColorsByOneMove = 0;
            }

            private void ClearGetColors()
            {
                var keys = new List<ColorId>(_getColors.Keys);
                for (int i = 0, imax = keys.Count; i < imax; i++)
                {
                    _getColors[keys[i]] = 0;
                }
            }

            public void AddColorCount(ColorId colorID, int count)
            {
                if (!_getColors.ContainsKey(colorID))
                {
                    Debug.LogError("Wrong color id is " + colorID);
                    return;
                }
                int cnt = _getColors[colorID];
                _getColors[colorID] = cnt + count;
            }

            public void AddColorCountByOneMove(ColorId colorID, int count)
            {
                if (!_getColorsByOneMove.ContainsKey(colorID))
                {
                    Debug.LogError("Wrong color id is " + colorID);
                    return;
                }
                int cnt = _getColorsByOneMove[colorID];
                _getColorsByOneMove[colorID] = cnt + count;
            }

            /// <summary>
            /// Folds the current move into the maxima: each color keeps its largest single-move
            /// count, and the move's sum across colors updates the overall maximum. Per-move counts
            /// are not cleared here, so ClearGetColorsByOneMove must run between moves. Example:
            /// move one {Color0:3, Color1:2} sets maxima 3 and 2 and total 5. After clearing, move
            /// two {Color0:1, Color2:6} leaves Color0 at 3, sets Color2 to 6 and raises the total
            /// to 7. Per-color maxima can come from different moves.
            /// </summary>
            public void CaculateMaxColorsByOneMove()
            {
                int total = 0;
                int max = 0;
                int color = 0;

                foreach (var i in _getColorsByOneMove.Keys)
                {
                    max = _maxGetColorsByOneMove[i];
                    color = _getColorsByOneMove[i];
                    _maxGetColorsByOneMove[i] = color > max ? color : max;
                    total += color;
                }
                _maxTotalColorsByOneMove = total > _maxTotalColorsByOneMove ? total : _maxTotalColorsByOneMove;
            }

            public int GetMaxColorCountByOneMove(ColorId color)
            {
                return _maxGetColorsByOneMove[color];
            }

            public int GetTotalMaxColorCountByOneMove()
            {
                return _maxTotalColorsByOneMove;
            }

            public int GetColorCount(ColorId color)
            {
                return GetCount(_getColors, color);
            }

            /// <summary>
            /// Sums the whole-level tally over the six colors.
            /// </summary>
            public int GetTotalColorCount()
            {
                int total = 0;
                foreach (var i in _getColors.Keys)
                {
                    total += GetColorCount(i);
                }
                return total;
            }

            private int GetCount<T>(IDictionary<T, int> dict, T key)
            {
                return dict[key];
            }

            /// <summary>
            /// Zeroes every score field, empties treasureBoxIDs and sets all three color tallies
            /// back to zero while keeping their keys; _maxTotalColorsByOneMove is cleared through
            /// ClearMaxGetColorsByOneMove.
            /// </summary>
            public void Reset()
            {
                totalScore = 0;
                baseScore = 0;
                happinessScore = 0;
                buffScore = 0;
                totalStars = 0;
                happinessScoreUpRate = 0;
                eventCurreyCount = 0;
                isNewLevel = false;
                treasureBoxIDs.Clear ();
                ClearGetColors();
                ClearGetColorsByOneMove();
                ClearMaxGetColorsByOneMove();
            }
        }

        public class WorldMap
        {
            public bool autoStartNextLevel { get; set; }

            public int animateLevelIndex { get; set; }
            public int retryLevel { get; set; }
            public bool unlockNewLevel { get; set; }
            public int autoNextLevel { get; set; }

            /// <summary>
            /// The constructor and Reset share one set of defaults: both indices at -1, both flags
            /// false and autoNextLevel 0.
            /// </summary>
            public WorldMap()
            {
                Reset();
            }

            public void Reset()
            {
                autoStartNextLevel = false;
                animateLevelIndex = -1;
                retryLevel = -1;
                unlockNewLevel = false;
                autoNextLevel = 0;
            }
        }
    }
}
