/*
 * Drives the user's infinite-heart timer. It calls SetInfiniteHeartStartDateTimeOrClear with 0 on
 * wake and on regaining focus, and with 1 about once a minute. It dispatches saveUser with true
 * when the app loses focus.
 */
using UnityEngine;

namespace TorreDor
{
    public class InfiniteHeartTickService : MonoBehaviour
    {
        float timeSpan = 60;
        private void Awake()
        {
            ModelInstance.Instance.user.SetInfiniteHeartStartDateTimeOrClear(0);
        }

        void OnApplicationFocus(bool focusStatus)
        {
            // Focus events can arrive before the model is ready, so they are ignored until both
            // the user and the save signal exist.
            if (ModelInstance.Instance.user == null || ModelInstance.Instance.saveUser == null)
                return;

            if (focusStatus)
            {
                ModelInstance.Instance.user.SetInfiniteHeartStartDateTimeOrClear(0);
            }
            else
            {
                ModelInstance.Instance.saveUser.Dispatch(true);
            }
        }

        private void Update()
        {
            // Counts down in real frame time. The first tick comes 60 seconds after start, and any
            // overshoot past zero is discarded when the counter resets.
            timeSpan -= Time.deltaTime;
            if (timeSpan <= 0)
            {
                timeSpan = 60;
                UpdateRemainTimeOrDestroy();
            }
        }

        private void UpdateRemainTimeOrDestroy()
        {
            if (ModelInstance.Instance.user == null)
                return;
            
            ModelInstance.Instance.user.SetInfiniteHeartStartDateTimeOrClear(1);
        }
    }
}
