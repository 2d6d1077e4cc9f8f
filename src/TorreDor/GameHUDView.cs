/*
 * Drives the in-game HUD view: it shows moves, score, stars, objectives, hint and cascade
 * messages, a bonus item and extra-move effects, and it forwards pause presses. Init must run
 * before RefreshStars, because it supplies the star score thresholds and resets the star counter.
 * RefreshScoreAndObjectives stores the score that RefreshStars later compares against those
 * thresholds. Refresh and Remove start the Show and Hide triggers on the shared Animator, and
 * OnPause briefly disables that Animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.signal.impl;

namespace TorreDor {
    public class GameHUDView : WireableView, IGameHUDView {
        protected const string ANIMATION_STATE_TRIGGER_HIDE = "Hide";
        protected const string ANIMATION_STATE_TRIGGER_SHOW = "Show";

        public event System.Action onPause;
        public event System.Action<int> onNewStarActivate;

        public string movesText {
            private get;
            set;
        }

        public string movesText_s {
            private get;
            set;
        }

        public int movesLeftWarn {
            private get;
            set;
        }

        public IList<ObjectiveProgress> progress {
            private get;
            set;
        }

        public UILabel movesAmountLabel;
        public UILabel movesLabel;
        public GameObject outOfMovesWarn;
        public GameObject flyMovesItem;
        public ObjectiveCollectionView_New objectiveIconsContainer;
        public ScoreView scoreView;
        public UILabel hintMessageLabel;
        public UILabel cascadeMessageLabel;
        public UISprite bonusIcon;
        public UISprite bonusRare;
        public UILabel bonusLabel;
        public Animation moveShakeAnimation;
        public Animation miniMoveAnimation;
        public UILabel animationLabel;
        public GameObject pauseButton;

        /// <summary>
        /// Highest star count already announced, so each star fires its event and animation only
        /// once per level.
        /// </summary>
        private int lastStarNum;
        private IList<int> levelScores;
        public float delayPlayDropTime;
        public Animator gameHudAnimator;
        public GameObject topBar;

        protected void Awake()
        {
            NGUITools.SetActive(outOfMovesWarn, false);
        }

        private void Start()
        {
            ForIPhoneX();
        }

        private void OnEnable()
        {
            // Parks the HUD 800 units up each time it is enabled, before the Show animation plays
            // after Refresh.
            this.transform.position = new Vector3(0, 800, 0);   
        }

        private void ForIPhoneX()
        {
            // Integer division, so only screens at least twice as tall as wide qualify: 2436/1125
            // gives 2 and moves the bar, while 1920/1080 gives 1 and leaves it.
            if (Screen.height / Screen.width >= 2)
            {
                var position = topBar.transform.localPosition;
                topBar.transform.localPosition = new Vector3(position.x, position.y + this.top_Y_Offset,
                    position.z);
            }
        }


        private int currScore;

        /// <summary>
        /// Added to the top bar's local y on tall screens, so the default of -100 lowers the bar by
        /// 100 units.
        /// </summary>
        public float top_Y_Offset = -100f;
        
        public override void Refresh()
        {
            // Clears the score so stars from a previous round are not counted before the first
            // score update.
            currScore = 0;
            pauseButton.SetActive(true);
            NGUITools.SetActive(this.gameObject, true);
            UnlockUI();

            // Clears any trigger still pending, so only the delayed Show fires and a leftover Hide
            // cannot cancel it.
            gameHudAnimator.ResetTrigger(ANIMATION_STATE_TRIGGER_HIDE);
            gameHudAnimator.ResetTrigger(ANIMATION_STATE_TRIGGER_SHOW);
            StartCoroutine(DelayPlayShowAnimation());
        }

        public override void Remove()
        {
            gameHudAnimator.SetTrigger(ANIMATION_STATE_TRIGGER_HIDE);
            
        }

        private IEnumerator DelayPlayShowAnimation()
        {
            yield return new WaitForSeconds(delayPlayDropTime);
            gameHudAnimator.SetTrigger(ANIMATION_STATE_TRIGGER_SHOW);
        }
        
        public void Init(IList<int> starPosition, string thousandsSeparator)
        {
            scoreView.Init(starPosition, thousandsSeparator);
            // The same thresholds are kept here for RefreshStars. Resetting lastStarNum lets stars
            // announce again for a new level.
            levelScores = starPosition;
            lastStarNum = 0;
            hintMessageLabel.gameObject.SetActive(false);
        }

        public void RefreshMoves(string moves, bool warning, int amount)
        {
            // While the HUD is inactive, updates are dropped, so the labels keep their old values
            // until the next call.
            if (!this.gameObject.activeInHierarchy)
            {
                return;
            }
            movesAmountLabel.text = moves;
            // Only counts above 1 use the plural text, so 1, 0 and negative amounts get the
            // singular text.
            if (amount > 1)
            {
                movesLabel.text = movesText_s;
            }
            else
            {
                movesLabel.text = movesText;
            }
            
            NGUITools.SetActive(outOfMovesWarn, warning);
        }

        public void RefreshScoreAndObjectives(int score, bool animated)
        {   
            currScore = score;
            scoreView.SetScore(score);
            objectiveIconsContainer.InitIcons(this.progress, animated);
        }
        
        /// <summary>
        /// Counts every threshold the current score meets and fires for each count above the last
        /// announced one. With thresholds {1000, 3000, 6000}, a score of 3500 and lastStarNum at 0,
        /// it fires for star 1 and then star 2, and leaves lastStarNum at 2.
        /// </summary>
        public void RefreshStars()
        {
            int starNum = 0;
            for (int i = 0; i < levelScores.Count; i++)
            {
                int score = levelScores[i];
                if (currScore >= score)
                {
                    starNum++;
                    if (starNum > lastStarNum)
                    {
				lastStarNum = starNum;
                        this.onNewStarActivate(starNum);
                        scoreView.PlayStarAnimation(starNum);
                    }
                }
            }
        }

        public void OnPause()
        {
            // Returns without pausing when LockUI does not succeed. A successful lock also blocks
            // repeated presses for 0.8 seconds.
            if (!LockUI(0.8f))
            {
                return;
            }

            if (onPause != null)
            {
                // The HUD Animator is switched off for half a second while the pause opens, then
                // turned back on.
                StartCoroutine(DelayEnableGameHudAniamtor());
                onPause();
            }
        }

        private IEnumerator DelayEnableGameHudAniamtor()
        {
            gameHudAnimator.enabled = false;
            yield return new WaitForSeconds(0.5f);
            gameHudAnimator.enabled = true;
        }

        public void ShowHintMessage(string text, HintMessageType type)
        {
            if (type == HintMessageType.Cascade)
            {
                ShowCascadeMessage(text);
            }
            else if (type == HintMessageType.Hint)
            {
                ShowCompanionMessage(text);
            }
           
        }

        /// <summary>
        /// Hides only the cascade label. The hint label stays visible.
        /// </summary>
        public void HideHitMessage()
        {
            this.cascadeMessageLabel.gameObject.SetActive(false);
        }

        private void ShowCompanionMessage(string text)
        {
            hintMessageLabel.text = text;
            hintMessageLabel.gameObject.SetActive(true);
            hintMessageLabel.GetComponent<Animation>().Play();
        }

        private void ShowCascadeMessage(string text)
        {
            cascadeMessageLabel.text = text;
            cascadeMessageLabel.gameObject.SetActive(true);
            cascadeMessageLabel.GetComponent<Animation>().Play();
        }

        public void SetBonusItem(string iconName, string itemName, int rare)
        {
            // A rarity of 0 hides the whole bonus group and leaves its icon and text unchanged.
            if (rare == 0)
            {
                this.bonusLabel.transform.parent.gameObject.SetActive(false);
                return;
            }
            this.bonusLabel.transform.parent.gameObject.SetActive(true);
            bonusIcon.spriteName = iconName;
            bonusLabel.text = itemName;
            // Rarity 3 picks "rare_s" and anything above 3 picks "rare_g". Values 1, 2 and
            // negatives fall through to "rare_n".
            if (rare == 3)
            {
                bonusRare.spriteName = "rare_s";
            }
            else if (rare > 3)
            {
                bonusRare.spriteName = "rare_g";
            }else
            {
                bonusRare.spriteName = "rare_n";
            }
            
            // Places the icon group half the label width minus 10 along x. For example, a label
            // 120 wide puts it at 50.
            bonusIcon.transform.parent.localPosition = new Vector3(bonusLabel.width / 2 - 10, 0);
        }

        public void PlayOutMoveAniamtion(int leftMoves)
        {
            animationLabel.text = leftMoves.ToString();

            // Setting the speed to 1 and the time to 0 restarts each clip from its first frame.
            // StopAll also ends any other clip on the same Animation.
            moveShakeAnimation["StageMovesOut_1"].speed = 1;
            moveShakeAnimation["StageMovesOut_1"].time = 0;
            moveShakeAnimation.Play("StageMovesOut_1",PlayMode.StopAll);

            miniMoveAnimation["StageMovesOut"].speed = 1;
            miniMoveAnimation["StageMovesOut"].time = 0;
            miniMoveAnimation.Play("StageMovesOut",PlayMode.StopAll);
        }


        public void HidePause()
        {
            pauseButton.SetActive(false);
        }

        public void AddMovesFlyUI(Vector3 startPos, int moves, IRound round, UpdateGameUISignal updateGameUI)
        {
            // Converts the world start point into the moves label's local space. The fly item is
            // created as a child of that label, so the local position puts it on the same screen
            // spot before it flies.
            Vector3 localStartPosition = movesAmountLabel.transform.InverseTransformPoint(startPos);
            AddMovesFlyItemView addMovesFlyItemView = NGUITools.AddChild(movesAmountLabel.gameObject, flyMovesItem).GetComponent<AddMovesFlyItemView>();
            addMovesFlyItemView.gameObject.SetActive(true);
            addMovesFlyItemView.transform.localPosition = localStartPosition;
            addMovesFlyItemView.Init(moves, round, updateGameUI);
        }
    }
}
