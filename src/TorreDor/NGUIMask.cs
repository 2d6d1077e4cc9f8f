/*
 * The full-screen input blocker over the NGUI interface. LockUI(t) raises the blocker for t
 * seconds and answers whether the press that asked may go on: a press while the blocker is up is
 * refused and leaves the lock as it is. UnlockUI drops the blocker at once.
 * The times run on unscaled time, so a paused game does not keep the interface locked.
 * CurrentInstance is the mask of the interface; where the scene has none (no art), a blank one is
 * made on first use.
 */
using UnityEngine;

namespace TorreDor
{
    public class NGUIMask : MonoBehaviour
    {
        private static NGUIMask _currentInstance;

        /// <summary>
        /// The blocking collider; shown while locked. May be unset.
        /// </summary>
        public GameObject mask;

        private float _unlockTime;

        public static NGUIMask CurrentInstance
        {
            get
            {
                if (_currentInstance == null)
                {
                    _currentInstance = FindObjectOfType<NGUIMask>();
                }
                if (_currentInstance == null)
                {
                    var go = new GameObject("NGUIMask");
                    DontDestroyOnLoad(go);
                    _currentInstance = go.AddComponent<NGUIMask>();
                }
                return _currentInstance;
            }
        }

        public bool isLocked
        {
            get { return Time.unscaledTime < _unlockTime; }
        }

        void Awake()
        {
            _currentInstance = this;
            ShowMask(false);
        }

        void Update()
        {
            if (mask != null && mask.activeSelf != isLocked)
            {
                ShowMask(isLocked);
            }
        }

        void OnDestroy()
        {
            if (_currentInstance == this)
            {
                _currentInstance = null;
            }
        }

        public bool LockUI(float delayTime)
        {
            if (isLocked)
            {
                return false;
            }
            _unlockTime = Time.unscaledTime + delayTime;
            ShowMask(true);
            return true;
        }

        public void UnlockUI()
        {
            _unlockTime = 0f;
            ShowMask(false);
        }

        private void ShowMask(bool visible)
        {
            if (mask != null)
            {
                mask.SetActive(visible);
            }
        }
    }
}
