/*
 * Drives the intro screen: Refresh resets the inputs and shows either the first-login form or the
 * start buttons, and button handlers raise events for a presenter to act on. Refresh arms a
 * one-shot flag, and OnStart consumes it. OnStart tears the intro down after a short delay and
 * separately reports the player's highest level to PitayaData. Back-key quits and the login and
 * app-link buttons also forward through events, the latter after briefly locking the UI.
 */
using System;
using UnityEngine;
using EvleRix.Data;

namespace TorreDor
{
    public class IntroView : WireableView, IIntroView
    {
        public event Action onStart;

        public event Action onLoginGPGC;

        public event Action onFirstStart;

        public event Action onPlayerBtnMusic;

        public event Action onApplicationQuit;

        public event Action onAppLink;

        //--------------------------------------------
        //	SECTION: Members
        //--------------------------------------------
        public UIInput nameInput;
        public UIInput inviteCodeInput;
        public GameObject buttons;

        public GameObject firstLoginUI;

        public UIButton GPLoginBtn;

        public UIButton GCLoginBtn;

        public UIButton AppLinkBtn;

        private bool _acceptInput;

        /// <summary>
        /// Filled from the name input in OnFirstStart, just before onFirstStart is raised.
        /// </summary>
        public string name { get; set; }
        public string invitecode { get; set; }

        public bool isFirstVisit { get; set; }

        public GameObject bottomButton;

        public float bottom_Y_Offset;

        public bool isHelpVisible
        {
            set
            {
            }
        }

        public bool showAppLink
        {
            set { AppLinkBtn.gameObject.SetActive(value); }
        }

        public bool isGPGCLogin
        {
            // A true value hides the GP login button, and false shows it.
            set { GPLoginBtn.gameObject.SetActive(!value); }
        }

        public void OnGPGCLogin()
        {
            NGUIMask.CurrentInstance.LockUI(0.6f);
            onLoginGPGC();
        }

        private void Start()
        {
            ForIPhoneX();
        }

        private void ForIPhoneX()
        {
            // Both operands are ints, so the ratio is truncated: 2436/1125 gives 2 and shifts the
            // button, while 1920/1080 gives 1 and leaves it.
            if ((Screen.height / Screen.width) >= 2)
            {
                Vector3 pos = bottomButton.transform.localPosition;
                bottomButton.transform.localPosition = new Vector3(pos.x, pos.y + bottom_Y_Offset, pos.z);
            }
        }

        private void Update()
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                // GetKey is true on every frame the key is held, so quitting fires only on frames
                // where LockUI(0.5f) returns true.
                if (LockUI(0.5f))
                {
                    onApplicationQuit();
                }
            }
        }

        public override void Refresh()
        {
            IntroAnimationController_Spine introAnimationController = UnityEngine.Object.FindObjectOfType<IntroAnimationController_Spine>();

            if (introAnimationController != null)
            {
                introAnimationController.PlayToEnd();
            }

nameInput.defaultText = "新しいすみっこ";
            nameInput.value = "";
inviteCodeInput.defaultText = "※後でもご入力できます";
            inviteCodeInput.value = "";

// The view is activated before the branch below decides which UI to show.
NGUITools.SetActive(gameObject, true);

            // Re-arms OnStart, so each Refresh allows exactly one start.
            _acceptInput = true;

            if (isFirstVisit)
            {
                // On a first visit the start buttons are left as they are, and only the name and
                // invite form appears.
                firstLoginUI.SetActive(true);
            }
            else
            {
                firstLoginUI.SetActive(false);
                SetButtonsActive(true);
            }
        }

        public void OnAppLinkClick()
        {
            NGUIMask.CurrentInstance.LockUI(0.6f);
            onAppLink();
        }

        //--------------------------------------------
        //	SECTION: API
        //--------------------------------------------

        public void StartGame()
        {
            OnStart();
        }

        public void OnStart()
        {
			// Only the first call after Refresh does anything, so repeated taps cannot start the
			// game twice.
			if (_acceptInput)
			{
				_acceptInput = false;
				// Teardown and onStart run in a queued action with a 0.4 delay, so the report
				// below is attempted first.
				Loom.QueueOnMainThread (() => {
					DestroyIntroAnimation ();
					LoadingHandler.CurrentInstance.CleanUp ();
					SetButtonsActive (false);
					onStart ();
				}, 0.4f);

				//Send data to Pitaya
				try{
					if(ModelInstance.Instance.pitayaService.GetPitayaUserIDData () != null){
						if(!string.IsNullOrEmpty (ModelInstance.Instance.pitayaService.GetPitayaUserIDData ().user_id)){
							int sendMaxLevelIndex = ModelInstance.Instance.user.maxLevelIndex;
							// Indices of 10000 or more are shifted down before sending, for
							// example 10005 becomes 965, while smaller values go unchanged.
							if(sendMaxLevelIndex >= 10000){
								sendMaxLevelIndex -= 9040;
							}

							PitayaData.Login (ModelInstance.Instance.pitayaService.GetPitayaUserIDData ().user_id, "googlePlay", "1", sendMaxLevelIndex, 0, 0, 0, 0);
						}
					}
				}catch(Exception e){
					Log.Warning ("Failed to startup Login PitayaData: " + e.Message);
				}
			}
        }

        private void DestroyIntroAnimation()
        {
            GameObject introAnimation;
            introAnimation = GameObject.FindGameObjectWithTag("IntroAnimation");
            if (introAnimation != null)
            {
                GameObject.Destroy(introAnimation);
                introAnimation = null;
            }
        }

        private void SetButtonsActive(bool active)
        {
            // The object stays active, and the Animator's "active" bool alone shows or hides the
            // buttons.
            buttons.SetActive(true);
            buttons.GetComponent<Animator>().SetBool("active", active);
        }

        public void OnFirstStart()
        {
            name = nameInput.value;
            invitecode = inviteCodeInput.value;
            // The name and code are captured now, and both the event and OnAnimationFinished
            // follow 0.5 later.
            StartCoroutine(DelayInvoke(onFirstStart, 0.5f));
            Invoke("OnAnimationFinished", 0.5f);
        }
        public void ClearInput()
        {
            // Only the invite code is cleared, and the typed name is kept.
            inviteCodeInput.value = "";
        }
    }
}
