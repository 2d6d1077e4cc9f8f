/*
 * Base of the board effects that ComponentEffectView plays on an item event. The effect prefab
 * says which effect it is (id), where it is placed (scope), whether it is pooled (IsCached), how
 * long it lasts (duration), whether it removes itself when done (destroyWhenFinished; an effect
 * that does not is kept until the item's effects are cleaned up) and which running effects of the
 * item it replaces (effectsToRemove). Init reads the event's options,
 * GetDuration answers how long the effect runs with them, and Run starts it at the given speed.
 * A subclass may set secondsUntilRemove in Init when its removal time differs from its duration.
 * offset is added to the board positions the effects aim at.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class EffectView : MonoBehaviour
    {
        public static Vector3 offset = Vector3.zero;

        public EffectId id;
        public EffectViewScope scope;
        public bool IsCached;
        public bool destroyWhenFinished = true;
        public float duration = 1f;

        /// <summary>
        /// Running effects of the item that this effect replaces.
        /// </summary>
        public EffectId[] effectsToRemove = new EffectId[0];

        protected float secondsUntilRemove;

        public virtual void Init(IDictionary<string, object> options)
        {
        }

        public virtual float GetDuration(IDictionary<string, object> options)
        {
            return duration;
        }

        /// <summary>
        /// Plays the effect's animations at speed and, for an effect that removes itself, removes
        /// it once its time, shortened by speed, has passed.
        /// </summary>
        public void Run(float speed)
        {
            if (speed <= 0f)
            {
                speed = 1f;
            }
            foreach (Animator animator in GetComponentsInChildren<Animator>(true))
            {
                animator.speed = speed;
            }
            if (destroyWhenFinished)
            {
                float lifeTime = secondsUntilRemove > 0f ? secondsUntilRemove : duration;
                StartCoroutine(RemoveAfter(lifeTime / speed));
            }
        }

        private IEnumerator RemoveAfter(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            secondsUntilRemove = 0f;
            if (IsCached)
            {
                GamePool.instance.Despawn(transform, 0f);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
