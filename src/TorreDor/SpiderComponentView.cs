/*
 * View for a spider item. It sends item events to its ComponentEventReceiverBase children and
 * reports the longest returned duration. It also keeps per-index sprite layers, updated at the end
 * of the frame after each request. Receivers are re-collected on every HandleItemEvents call,
 * layers are loaded from Resources and destroyed when cleared, and the item itself is destroyed on
 * Remove. SetToInitalState only sends the Initial event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    [System.Serializable]
    public class SpiderComponentView : RegistryView, IComponentView
    {
        IDictionary<int, GameObject> _layers = new Dictionary<int, GameObject>();
        IDictionary<int, Coroutine> _layerRoutines = new Dictionary<int, Coroutine>();
        /// <summary>
        /// Filled in Awake and refreshed on each HandleItemEvents call, so receivers added after
        /// Awake are reached by later events.
        /// </summary>
        ComponentEventReceiverBase[] _evenReceivers = new ComponentEventReceiverBase[0];

        void Awake()
        {
            _evenReceivers = GetComponentsInChildren<ComponentEventReceiverBase>();
        }

        public void SetToInitalState()
        {
            // Uses the receivers found in Awake or by the last HandleItemEvents, without conflict
            // filtering.
            HandleItemEvent(new ItemEvents.Event { id = ItemEventId.Initial });
        }

        public float HandleItemEvents(List<ItemEvents.Event> listOfEvents)
        {
            // The re-scan picks up receivers added since the last call; inactive children are
            // still left out.
            _evenReceivers = GetComponentsInChildren<ComponentEventReceiverBase>();
            // Dissolve or Activated removes Idle, and SpiralIn removes Dissolve. For example,
            // [Activated, Idle] becomes [Activated].
            listOfEvents = RemoveConflictingEvents(listOfEvents);
            float maxDuration = 0f;
            for (int i = 0; i < listOfEvents.Count; i++)
            {
                maxDuration = Mathf.Max(maxDuration, HandleItemEvent(listOfEvents[i]));
            }
            return maxDuration;
        }

        float HandleItemEvent(ItemEvents.Event itemEvent)
        {
            float maxDuration = 0f;
            for (int i = 0; i < _evenReceivers.Length; i++)
            {
                float duration = _evenReceivers[i].OnEvent(itemEvent);
                if (duration > maxDuration)
                {
                    maxDuration = duration;
                }
            }
            return maxDuration;
        }

        public void UpdatePosition(float x, float y)
        {
            Vector3 position = transform.localPosition;
            position.x = x;
            position.y = y;
            transform.localPosition = position;
        }

        /// <summary>
        /// Only the latest request per index survives, because the pending routine is stopped
        /// before the new one is stored. Unity does not start coroutines on inactive objects, so
        /// this needs the object active.
        /// </summary>
        public void UpdateLayer(int index, string spriteName, string layerName, int cullingLayer, Alsanor.Utils.Math.Vector4<float> color = null)
        {
            Coroutine pending;
            if (_layerRoutines.TryGetValue(index, out pending) && pending != null)
            {
                StopCoroutine(pending);
            }
            _layerRoutines[index] = StartCoroutine(DelayedUpdateLayerRoutine(index, spriteName, layerName, cullingLayer, color));
        }

        public void Remove(float delay = 0f)
        {
            // Destroyed after delay seconds rather than returned to a pool.
            Destroy(gameObject, delay);
        }

        GameObject CreateLayer(int index)
        {
            // Loaded from the BoardItemLayer resource prefab and placed at the origin of the first
            // child, which must exist.
            GameObject layer = this.CreateFromResources<GameObject>("Prefabs/Game/BoardItemLayer");
            layer.transform.parent = transform.GetChild(0);
            layer.transform.localPosition = Vector3.zero;
            _layers[index] = layer;
            return layer;
        }

        List<ItemEvents.Event> RemoveConflictingEvents(List<ItemEvents.Event> listOfEvents)
        {
            ExcludeEventsOfType(listOfEvents, ItemEventId.Dissolve, ItemEventId.Idle);
            ExcludeEventsOfType(listOfEvents, ItemEventId.Activated, ItemEventId.Idle);
            ExcludeEventsOfType(listOfEvents, ItemEventId.SpiralIn, ItemEventId.Dissolve);
            return listOfEvents;
        }

        static void ExcludeEventsOfType(List<ItemEvents.Event> listOfEvents, ItemEventId lookForID, ItemEventId removeID)
        {
            for (int i = 0; i < listOfEvents.Count; i++)
            {
                if (listOfEvents[i].id == lookForID)
                {
                    listOfEvents.RemoveAll(e => e.id == removeID);
                    return;
                }
            }
        }

        IEnumerator DelayedUpdateLayerRoutine(int index, string spriteName, string layerName, int cullingLayer, Alsanor.Utils.Math.Vector4<float> color = null)
        {
            // Deferring to the end of the frame means several calls in one frame apply only the
            // last one per index.
            yield return new WaitForEndOfFrame();

            GameObject layer;
            _layers.TryGetValue(index, out layer);

            if (spriteName != null)
            {
                layer = layer ?? CreateLayer(index);
                layer.layer = cullingLayer;
                var spriteRenderer = layer.GetComponent<SpriteRenderer>();
                spriteRenderer.sprite = RegistryView.spriteRegistry.GetSprite(spriteName);
                spriteRenderer.sortingLayerName = layerName;
                // Layers are fixed at 0.75 scale in x and y. A given color tints this renderer's
                // own material instance.
                float scale = 0.75f;
                layer.transform.localScale = new Vector3(scale, scale, 1f);
                if (color != null)
                {
                    spriteRenderer.material.color = new Color(color.r, color.g, color.b, color.a);
                }
            }
            else if (layer != null)
            {
                // A null sprite name removes and destroys an existing layer; with no layer it does
                // nothing.
                _layers.Remove(index);
                Destroy(layer);
            }
        }
    }
}
