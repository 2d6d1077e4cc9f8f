/*
 * Drives a level-unlock popup made of four panels: a start panel, a friend-point panel, a coin
 * panel and an "out of" notice. Button handlers either raise one of the public events for a
 * listener to act on, or swap panels through SwitchWindow, which hides one panel, waits, and then
 * shows another via TriggerAnimation. Refresh returns the popup to the start panel alone. Every
 * handler first calls NGUIMask.CurrentInstance.LockUI(0.4f), a window slightly longer than the 0.3
 * s taken by any panel switch or delayed cancel it starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using calmefen;

namespace TorreDor
{
    public class LevelUnlockView : WireableView, ILevelUnlockView
    {

        public UILabel costFPLabel;
        public UILabel costCoinLabel;
        public UILabel[] totalFPLabel;
        public UILabel confirmFPLabel;
        public UILabel confirmCoinLabel;

        /// <summary>
        /// Writes the same text to every label in totalFPLabel so all of them show one value; an
        /// empty array leaves nothing to update.
        /// </summary>
        public string totalFP { set {
            for (int i=0;i<totalFPLabel.Length;++i)
            {
                totalFPLabel[i].text = value;
            }
        }}
        public string costCoin { set { costCoinLabel.text = value; } }
        public string costFP { set { costFPLabel.text = value; } }
        public string confirmFP { set {     confirmFPLabel.text = value; } }
        public string confirmCoin { set {    confirmCoinLabel.text = value; } }

        public event System.Action onCancel;
        public event System.Action unlockWithFP;
        public event System.Action unlockWithCoin;
        public event System.Action confirUnlockWithCoin;
        public event System.Action confirUnlockWithFP;

        public GameObject startNode;
        public GameObject fpNode;
        public GameObject coinNode;
        public GameObject outOfNode;
        public UILabel outOfTitle;
        public UILabel outOfDesc;

        /// <summary>
        /// These trigger names are shared with the panel Animators, and TriggerAnimation also
        /// compares against them to choose SetActive when a panel has no Animator.
        /// </summary>
        private const string ANIMATION_STATE_TRIGGER_HIDE = "Hide";
        private const string ANIMATION_STATE_TRIGGER_SHOW = "Show";

        /// <summary>
        /// The three sub-panels are switched off outright, with no hide animation, so the popup
        /// always reopens on the start panel alone.
        /// </summary>
        public override void Refresh()
        {
            fpNode.SetActive(false);
            coinNode.SetActive(false);
            outOfNode.SetActive(false);
            TriggerAnimation(startNode, ANIMATION_STATE_TRIGGER_SHOW);
        }

        public void OnCancel()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            // The start panel's hide starts first, and onCancel is handed to DelayInvoke with 0.3f
            // so it is raised after the hide animation has had time to play.
            TriggerAnimation(startNode, ANIMATION_STATE_TRIGGER_HIDE);
            StartCoroutine(DelayInvoke(onCancel,0.3f));
        }

        public void UnlockWithFriendPoint()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            unlockWithFP();
        }

        public void UnlockWithCoin()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            unlockWithCoin();
        }

        public void ConfirmUnlockWithFriendPoint()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            confirUnlockWithFP();
        }

        public void ConfirUnlockWithCoin()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            confirUnlockWithCoin();
        }

        /// <summary>
        /// Hides oldNode, waits 0.2 s, shows newNode, waits another 0.1 s, and then runs showAction
        /// if one is given. Every caller in this class passes null.
        /// </summary>
        IEnumerator SwitchWindow(GameObject oldNode, GameObject newNode, System.Action showAction)
        {
            TriggerAnimation(oldNode, ANIMATION_STATE_TRIGGER_HIDE);
            yield return new WaitForSeconds(0.2f);
            TriggerAnimation(newNode, ANIMATION_STATE_TRIGGER_SHOW);
            yield return new WaitForSeconds(0.1f);
            if(showAction != null)
            {
                showAction();
            }
        }

        private void TriggerAnimation(GameObject obj, string trigger)
        {
            // Without an Animator the panel is simply toggled with SetActive, and any trigger
            // string other than the two constants leaves it unchanged.
            var anim = obj.GetComponent<Animator>();
            if(anim == null)
            {
                if(trigger == ANIMATION_STATE_TRIGGER_HIDE)
                    obj.SetActive(false);
                else if(trigger == ANIMATION_STATE_TRIGGER_SHOW)
                    obj.SetActive(true);
                return;
            }
            // The object must be active for its Animator to run the trigger. Both triggers are
            // reset first because a Unity trigger stays set until it is consumed, so a leftover
            // Show from a quick earlier switch could otherwise fire after a Hide.
            obj.SetActive(true);
            anim.ResetTrigger(ANIMATION_STATE_TRIGGER_HIDE);
            anim.ResetTrigger(ANIMATION_STATE_TRIGGER_SHOW);
            anim.SetTrigger(trigger);
        }

        public void SwitchToFP()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            StartCoroutine(SwitchWindow(startNode, fpNode, null));
        }

        public void SwitchToCoin()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            StartCoroutine(SwitchWindow(startNode, coinNode, null));
        }

        public void SwitchToOut()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            StartCoroutine(SwitchWindow(startNode, outOfNode, null));
        }

        public void BackFromFP()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            StartCoroutine(SwitchWindow(fpNode, startNode, null));
        }

        public void BackFromCoin()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            StartCoroutine(SwitchWindow(coinNode, startNode, null));
        }

        public void CloseOutOf()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            StartCoroutine(SwitchWindow(outOfNode, startNode, null));
        }

        public void CloseFP()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            // Closes straight from the friend-point panel without going back to the start panel;
            // onCancel follows after 0.3 s, as in OnCancel.
            TriggerAnimation(fpNode, ANIMATION_STATE_TRIGGER_HIDE);
            StartCoroutine(DelayInvoke(onCancel,0.3f));
        }

        public void CloseCoin()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            TriggerAnimation(coinNode, ANIMATION_STATE_TRIGGER_HIDE);
            StartCoroutine(DelayInvoke(onCancel,0.3f));
        }

        public void ShowOutOf(string title,string desc)
        {
            // The texts are set before the switch, so the notice is already filled in when its
            // Show trigger fires 0.2 s later.
            outOfDesc.text = desc;
            outOfTitle.text = title;
            SwitchToOut();

        }
    }
}
