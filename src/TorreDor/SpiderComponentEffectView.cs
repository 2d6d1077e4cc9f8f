/*
 * Plays effect prefabs for an item in response to item events. activatedEffects is indexed by the
 * numeric event id. A non-empty entry spawns its prefabs after the event's delay and reports their
 * longest duration divided by the current speed, plus that delay. Effects that do not destroy
 * themselves are tracked by EffectView id, so duplicates are skipped and later effects can remove
 * them. A terminateAfterRunning option destroys the whole object once the reported duration has
 * passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    [System.Serializable]
    [ExecuteInEditMode]
    [RequireComponent(typeof(SpiderComponentView))]
    public class SpiderComponentEffectView : ComponentEventReceiverBase
    {
        [System.Serializable]
        public class ListContainer
        {
            public List<GameObject> list = new List<GameObject>();
        }

        /// <summary>
        /// Indexed by the integer value of ItemEventId; ids at or beyond the list length have no
        /// effects.
        /// </summary>
        public List<ListContainer> activatedEffects = new List<ListContainer>();

        /// <summary>
        /// Live tracked effects keyed by id. Destroyed objects compare equal to null, and CleanUp
        /// purges those entries.
        /// </summary>
        Dictionary<EffectId, GameObject> _currentEffects = new Dictionary<EffectId, GameObject>();
        /// <summary>
        /// Divides reported durations and is passed to Run. The first LastHurrah event sets it to 3
        /// and nothing resets it, so every later event is faster too.
        /// </summary>
        float _effectSpeed = 1f;

        public override float OnEvent(ItemEvents.Event itemEvent)
        {
            float duration = 0f;
            // Any exception is logged with the object's active state, and the duration computed so
            // far is returned.
            try
            {
                if (itemEvent.id == ItemEventId.LastHurrah)
                {
                    _effectSpeed = 3f;
                }

                if ((int)itemEvent.id < activatedEffects.Count)
                {
                    var container = activatedEffects[(int)itemEvent.id];
                    if (container.list.Count > 0)
                    {
                        StartCoroutine(DelayEffect(itemEvent, container.list));
                        // Example: prefabs lasting 0.6 and 1.5 at speed 3 with delay 0.2 give 1.5
                        // / 3 + 0.2 = 0.7.
                        duration = GetEffectDuration(container.list, itemEvent.options) + itemEvent.delay;
                    }

                    // Cleanup uses the duration computed above, so an empty list with
                    // terminateAfterRunning destroys the object after a zero wait.
                    if (ShouldCleanUpAfterRunning(itemEvent))
                    {
                        StartCoroutine(DelayedCleanup(duration));
                    }
                }
            }
            catch (System.Exception)
            {
                Log.Error("ComponentEffectView OnEvent error is active " + gameObject.activeInHierarchy.ToString(), "");
            }
            return duration;
        }

        bool ShouldCleanUpAfterRunning(ItemEvents.Event itemEvent)
        {
            bool cleanUp = false;
            if (itemEvent.options.ContainsKey("terminateAfterRunning"))
            {
                // The option must hold a bool; any other type throws, and OnEvent's catch logs it.
                cleanUp = (bool)itemEvent.options["terminateAfterRunning"];
            }
            return cleanUp;
        }

        IEnumerator DelayedCleanup(float delay)
        {
            yield return new WaitForSeconds(delay);
            Destroy(gameObject);
        }

        IEnumerator DelayEffect(ItemEvents.Event itemEvent, List<GameObject> list)
        {
            yield return new WaitForSeconds(itemEvent.delay);
            CreateEffects(itemEvent, list);
        }

        void CreateEffects(ItemEvents.Event itemEvent, List<GameObject> list)
        {
            // Purges destroyed entries first, so finished effects no longer block their ids.
            CleanUp();
            foreach (var prefab in list)
            {
                var effectView = prefab.GetComponent<EffectView>();
                // Skips prefabs without an EffectView, and prefabs whose id already has a live
                // tracked effect.
                if (effectView == null || HasEffectRunning(effectView.id))
                {
                    continue;
                }

                // Tries the pool first and falls back to Instantiate when the pool returns null.
                // The spawned copy's EffectView is then read again, since the one read above
                // belongs to the prefab.
                Transform effect = GamePool.instance.Spawn(prefab.transform);
                if (effect == null)
                {
                    effect = Instantiate(prefab, Vector3.zero, Quaternion.identity).transform;
                }

                effectView = effect.GetComponent<EffectView>();
                if (effectView == null)
                {
                    continue;
                }

                Vector3 offset = Vector3.zero;
                object offsetValue;
                if (itemEvent.options.TryGetValue("offset", out offsetValue))
                {
                    // The offset option must hold a Vector3; it becomes the effect's local
                    // position.
                    offset = (Vector3)offsetValue;
                }

                effect.gameObject.SetActive(true);
                // Nested effects go under the first child and others under this transform, so the
                // offset is taken in that frame. Global effects are then unparented and keep their
                // world placement.
                effect.parent = effectView.scope == EffectViewScope.Nested ? transform.GetChild(0) : transform;
                effect.localPosition = offset;
                effect.localScale = Vector3.one;
                if (effectView.scope == EffectViewScope.Global)
                {
                    effect.parent = null;
                }

                // Effects that do not destroy themselves are tracked and destroyed after their own
                // duration.
                if (!effectView.destroyWhenFinished)
                {
                    _currentEffects.Add(effectView.id, effect.gameObject);
                    StartCoroutine(RemoveDelayed(effect.gameObject, effectView.duration));
                }

                // Effects listed for removal are destroyed before this one starts, including any
                // created earlier in this same loop.
                RemovePreviousEffects(effectView);
                effectView.Init(itemEvent.options);
                effectView.Run(_effectSpeed);
            }
        }

        bool HasEffectRunning(EffectId id)
        {
            return _currentEffects.ContainsKey(id);
        }

        void RemovePreviousEffects(EffectView effectViewComponent)
        {
            EffectId[] effectsToRemove = effectViewComponent.effectsToRemove;
            if (effectsToRemove.Length == 0)
            {
                return;
            }

            foreach (var id in effectsToRemove)
            {
                if (_currentEffects.ContainsKey(id))
                {
                    GameObject effect = _currentEffects[id];
                    if (effect != null)
                    {
                        Destroy(effect);
                    }
                    _currentEffects.Remove(id);
                }
            }
        }

        void CleanUp()
        {
            var finishedIds = new List<EffectId>();
            foreach (var pair in _currentEffects)
            {
                if (pair.Value == null)
                {
                    finishedIds.Add(pair.Key);
                }
            }

            foreach (var id in finishedIds)
            {
                _currentEffects.Remove(id);
            }
        }

        float GetEffectDuration(List<GameObject> list, IDictionary<string, object> options)
        {
            float maxDuration = 0f;
            foreach (var prefab in list)
            {
                var effectView = prefab.GetComponent<EffectView>();
                if (effectView != null)
                {
                    float duration = effectView.GetDuration(options);
                    if (duration > maxDuration)
                    {
                        maxDuration = duration;
                    }
                }
            }
            // The longest prefab duration for these options, scaled by speed; prefabs without an
            // EffectView count as 0. Speed 3 turns 1.5 seconds into 0.5.
            return maxDuration / _effectSpeed;
        }

        void OnDestroy()
        {
            _currentEffects.Clear();
        }

        IEnumerator RemoveDelayed(GameObject go, float delay)
        {
            yield return new WaitForSeconds(delay);
            Destroy(go);
        }
    }
}
