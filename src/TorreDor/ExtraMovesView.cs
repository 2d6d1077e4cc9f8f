/*
 * Draws the lost-level panel: a Spine continue animation made on each Refresh, price and ticket
 * labels, goal icons, win-streak reward widgets and the super-revive roulette. Button handlers
 * lock NGUI input for a while and raise events for the mediator. The roulette chains Spine
 * Complete callbacks: roulette_in leads to the looping roulette_wait, and roulette_start leads to
 * the rolled item's animation, then a delayed purchase event and the hide trigger. cannotReturn
 * blocks Escape once a super purchase begins. Restart plays retry and then raises onResumeGame.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Spine.Unity;
using Spine;

namespace TorreDor
{
    public class ExtraMovesView : WireableView, IExtraMovesView
    {
        /// <summary>
        /// onBuyMoves carries true for a ticket purchase and false for a currency purchase.
        /// </summary>
        public event Action<bool> onBuyMoves;
        public event Action onBuyMovesSuper;
        public event Action onBuyMovesSuperCheckMoney;
        public event Action onStartSpin;
        public event Action onContinue;
        public event Action onResumeGame;

        public UILabel titleLabel;

        public UILabel priceLabel;
        public UILabel priceDisLabel;
        public UILabel originLabel;
        public UILabel discountLabel;
        public UILabel totalTicketLabel;
        public ObjectiveCollectionView objectiveIconContainer;

        // 打折列表
        public GameObject discountNode;

        public float boostIconOffset; // x position of boosterIcon when disabled

        /// <summary>
        /// Created in every Refresh and destroyed in Remove. PlayFailAnimation null-checks it
        /// because Remove may run before that delayed call fires.
        /// </summary>
        SkeletonAnimation continueAni;
        public Transform animContainer;

        #region Serial Victory view

        public UILabel serialLabel;
        public UILabel serialVicLabel;
        public UILabel serialDesLabel;
        public UITable serialTable;
        public GameObject SerialVicRePre;
        public GameObject SerialVIcGoldBoxPre;
        public SkeletonAnimation boxPre;
        public UILabel plusLabel;

        public UISprite[] itemsOne;
        public UISprite[] itemsTwo;
        public UISprite[] itemsThree;

        #endregion

        #region 超级复活

        public GameObject superBg;
        public GameObject normalBg;

        public GameObject startSpinBtn;

        public Animator panelAnimator;
        public SkeletonAnimation panelSkele;      

        /// <summary>
        /// Set by ShowSuperRevive; decides whether the main buy button takes the super path.
        /// </summary>
        private bool showSuperRevive;
        #endregion
        /// <summary>
        /// Set when a super purchase starts so Escape no longer continues; Refresh resets it.
        /// </summary>
        private bool cannotReturn;

        public string objectiveLabelFormat
        {
            private get; set;
        }

        public string titleText
        {
            get;set;
        }

        /// <summary>
        /// Animation name of the rolled roulette item. The mediator writes it during onStartSpin,
        /// and StartSpin plays it.
        /// </summary>
        public string reviveBuffItem
        {
            get; set;
        }

        /// <summary>
        /// Destroys the instance made by Refresh, so repeated Refresh and Remove cycles do not
        /// stack animations.
        /// </summary>
        public override void Remove()
        {
            if (continueAni != null)
            {
                Destroy(continueAni.gameObject);
                continueAni = null;
            }
        }

        public void OnEsc()
        {
            if (!cannotReturn)
            {
                OnContinue();
            }
        }
        /// <summary>
        /// Each call instantiates a fresh continue animation under animContainer. The first frame
        /// of "down" is held until PlayFailAnimation runs one second later. The call also
        /// re-enables the spin button and allows Escape again.
        /// </summary>
        public override void Refresh()
        {
            var go = PrefabAssetPath.GetInstance("Prefabs/UI/Spine_Prefab/continue", animContainer);
            go.SetActive(true);
            continueAni = go.GetComponent<SkeletonAnimation>();
            //暂停
            continueAni.timeScale = 0;
            continueAni.state.SetAnimation(0, "down", false);

            startSpinBtn.SetActive(true);
            
            cannotReturn = false;
            //延迟播失败的序列帧
            Invoke("PlayFailAnimation", 1.0f);
        }

        /// <summary>
        /// Unfreezes "down" and queues "loop" to follow it after a 1.4 s delay.
        /// </summary>
        void PlayFailAnimation()
        {
            if (continueAni != null)
            {
                continueAni.timeScale = 1;
                var trackDown = continueAni.state.AddAnimation(0, "loop", true, 1.4f);
            }
        }

        public void Init(IList<ObjectiveProgress> progress)
        {
            objectiveIconContainer.InitIcons(progress, false);
        }
        public void ShowSuperRevive(bool show)
        {
            showSuperRevive = show;
            superBg.SetActive(show);
            normalBg.SetActive(!show);
        }

        void SetStars(UIWidget stars, float offset)
        {
            Vector3 pos = stars.transform.localPosition;
            pos.x = offset;
            stars.transform.localPosition = pos;
        }

        /// <summary>
        /// A price of 0 sets only "Free", and the other price labels keep their earlier text. The
        /// ticket count and the discount badge are always updated.
        /// </summary>
        public void SetPriceAndMoves(int price, int oriprice, int moves, bool isDiscount, string originPriceStr, string discountStr, int reviveTicket)
        {
            if (price == 0)
            {
                priceLabel.text = "Free";
            }
            else
            {
                priceLabel.text = oriprice.ToString();
                priceDisLabel.text = price.ToString();
                originLabel.text = originPriceStr;
                discountLabel.text = discountStr;
            }
            totalTicketLabel.text = reviveTicket.ToString();
            discountNode.SetActive(isDiscount);
        }

        /// <summary>
        /// Main buy button. With the roulette offered, it locks input for 1 s, blocks Escape and
        /// asks the mediator to check and take the money, which may open the spin panel. Otherwise
        /// it requests a currency purchase with isTicket false.
        /// </summary>
        public void OnBuyMoves()
        {
            if (showSuperRevive)
            {
                if (onBuyMovesSuper != null)
                {
                    NGUIMask.CurrentInstance.LockUI(1);
                    cannotReturn = true;
                    onBuyMovesSuperCheckMoney();
                }
            }
            else
            {
                if (onBuyMoves != null)
                {
                    NGUIMask.CurrentInstance.LockUI(1);
                    onBuyMoves.Invoke(false);
                }
            }
        }

        /// <summary>
        /// Only true does anything. Roulette_in_End removes itself, so it runs once per opening.
        /// </summary>
        public void ShowSpinPanel(bool value)
        {
            if (value)
            {
                panelAnimator.SetTrigger("ShowPanel");
                panelSkele.state.SetAnimation(0, "roulette_in", false);
                panelSkele.state.Complete += Roulette_in_End;
            }
        }

        public void OnBuyMovesTicket()
        {
            if (onBuyMoves != null)
            {
                NGUIMask.CurrentInstance.LockUI(1);
                onBuyMoves.Invoke(true);
            }
        }

        /// <summary>
        /// Opens the roulette directly, without the money check done in OnBuyMoves.
        /// </summary>
        public void OnBuyMovesSuper()
        {
            if (onBuyMovesSuper != null)
            {
                NGUIMask.CurrentInstance.LockUI(1);
                panelAnimator.SetTrigger("ShowPanel");
                panelSkele.state.SetAnimation(0, "roulette_in", false);
                panelSkele.state.Complete += Roulette_in_End;
            }
        }

        /// <summary>
        /// After roulette_in finishes, the wheel idles on a looping roulette_wait until the spin
        /// button is pressed.
        /// </summary>
        public void Roulette_in_End(Spine.AnimationState state, int index, int loopcount)
        {
            panelSkele.state.Complete -= Roulette_in_End;
            //等待超级复活
            panelSkele.state.SetAnimation(0, "roulette_wait", true);
        }

        /// <summary>
        /// Hiding the button keeps the spin from starting twice. The Complete handler is attached
        /// before onStartSpin runs, and the mediator sets reviveBuffItem inside that call.
        /// </summary>
        public void OnStartSpin()
        {
            startSpinBtn.SetActive(false);
            panelSkele.state.SetAnimation(0, "roulette_start", false);
            panelSkele.state.Complete += StartSpin;
            onStartSpin();
        }

        /// <summary>
        /// Chains the rolled item's animation after roulette_start, then waits for it to complete.
        /// </summary>
        public void StartSpin(Spine.AnimationState state, int index, int loopcount)
        {
            panelSkele.state.Complete -= StartSpin;
            panelSkele.state.SetAnimation(0, reviveBuffItem, false);
            panelSkele.state.Complete += EndSpin;
        }

        public void EndSpin(Spine.AnimationState state, int index, int loopcount)
        {
            panelSkele.state.Complete -= EndSpin;
            StartCoroutine(DelayHideSpinPanel());
        }

        /// <summary>
        /// The purchase is raised 1 s after the item animation ends, and the panel hides 2 s after
        /// that.
        /// </summary>
        private IEnumerator DelayHideSpinPanel()
        {
            yield return new WaitForSeconds(1);

            onBuyMovesSuper();
            yield return new WaitForSeconds(2);
            panelAnimator.SetTrigger("HidePanel");
        }

        /// <summary>
        /// Ignored while the view is inactive. Input is locked for 2 s, and onContinue fires after
        /// 0.2 s.
        /// </summary>
        public void OnContinue()
        {
            if (onContinue != null && gameObject.activeInHierarchy)
            {
                NGUIMask.CurrentInstance.LockUI(2);
                StartCoroutine(DelayInvoke(onContinue, 0.2f));
            }
        }

        /// <summary>
        /// The 2.5 s input lock covers the 0.5 s delay plus the 1.5 s wait before onResumeGame, 2 s
        /// in total.
        /// </summary>
        public void Restart()
        {
            NGUIMask.CurrentInstance.LockUI(2.5f);
            //延迟的为了手机屏幕"三星"效果
            Invoke("DelayRestart", 0.5f);
        }

        private void DelayRestart()
        {
            // Plays "retry" on the continue animation created by Refresh.
            continueAni.state.SetAnimation(0, "retry", false);
            StartCoroutine(DelayResumeGame());
        }

        private IEnumerator DelayResumeGame()
        {
            yield return new WaitForSeconds(1.5f);
            onResumeGame();
        }

        void OnDestroy()
        {
            ResourcesReloadManager.RemoveAllGafMovies(this.gameObject);
        }

        #region 真正的连胜
        /// <summary>
        /// Hides only the plus sign and the description; the reward and box widgets keep their
        /// current state.
        /// </summary>
        public void HideSerialVic()
        {
            plusLabel.gameObject.SetActive(false);
            serialDesLabel.gameObject.SetActive(false);
        }

        public void InitSerialVicBoutton(bool rewardPre, bool showBox, bool isGold, int serialCount, List<string> icons, bool isInRange)
        {
            // A streak of 1 or less uses the _2 text key.
            if (serialCount <= 1)
            {
                serialVicLabel.text = ModelInstance.Instance.localizationService.GetText("serialvic_prestart_reward_2");
            }
            else
            {
                serialVicLabel.text = ModelInstance.Instance.localizationService.GetText("serialvic_prestart_reward");
            }
            serialDesLabel.gameObject.SetActive(isInRange);
            serialLabel.text = serialCount.ToString();
            SerialVicRePre.SetActive(rewardPre);
            SerialVIcGoldBoxPre.SetActive(showBox);
            plusLabel.gameObject.SetActive(rewardPre && showBox);
            // Fills the icon group matching the icon count and hides the others. Counts above 3
            // leave every group as it was.
            switch (icons.Count)
            {
                case 0:
                    itemsOne[0].transform.parent.gameObject.SetActive(false);
                    itemsTwo[0].transform.parent.gameObject.SetActive(false);
                    itemsThree[0].transform.parent.gameObject.SetActive(false);
                    break;
                case 1:
                    itemsOne[0].spriteName = icons[0];
                    itemsOne[0].transform.parent.gameObject.SetActive(true);
                    itemsTwo[0].transform.parent.gameObject.SetActive(false);
                    itemsThree[0].transform.parent.gameObject.SetActive(false);
                    break;
                case 2:
                    itemsTwo[0].spriteName = icons[0];
                    itemsTwo[1].spriteName = icons[1];
                    itemsTwo[0].transform.parent.gameObject.SetActive(true);
                    itemsOne[0].transform.parent.gameObject.SetActive(false);
                    itemsThree[0].transform.parent.gameObject.SetActive(false);
                    break;
                case 3:
                    itemsThree[0].spriteName = icons[0];
                    itemsThree[1].spriteName = icons[1];
                    itemsThree[2].spriteName = icons[2];
                    itemsThree[0].transform.parent.gameObject.SetActive(true);
                    itemsTwo[0].transform.parent.gameObject.SetActive(false);
                    itemsOne[0].transform.parent.gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
            // Gold boxes loop result1_2 and other boxes loop result2_2; with showBox false, the
            // box animation is left unchanged.
            if (showBox)
            {
                if (isGold)
                {
                    boxPre.state.SetAnimation(0, "result1_2", true);
                }
                else
                {
                    boxPre.state.SetAnimation(0, "result2_2", true);
                }
            }

            // The table is laid out again after its children were toggled above.
            serialTable.Reposition();
            serialTable.repositionNow = true;
        }

        #endregion

    }
}
