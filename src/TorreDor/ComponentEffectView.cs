/*
 * Plays the effect prefabs configured for an item event and reports how long they will take.
 * Prefab lists sit in activatedEffects at the index equal to the event id. OnEvent picks a
 * playback speed, starts a coroutine that waits for the event's delay and then calls
 * CreateEffects, and returns the longest prefab duration divided by the speed, plus that delay.
 * CreateEffects first removes every tracked effect, then spawns each prefab from the pool or
 * instantiates it, places it, and runs it. Effects not marked destroyWhenFinished are kept in
 * _currentEffects so that CleanUp can later despawn or destroy them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	[ExecuteInEditMode]
	[Serializable]
	[RequireComponent(typeof(ComponentView))]
	public class ComponentEffectView : ComponentEventReceiverBase
	{
		/// <summary>
		/// Wrapper that lets a list of lists be serialized, since the nested generic list cannot be
		/// serialized directly.
		/// </summary>
		[Serializable]
		public class ListContainer
		{
			public List<GameObject> list = new List<GameObject>();
		}

		/// <summary>
		/// Indexed by the integer value of ItemEventId, so each slot's position must match the
		/// event it serves.
		/// </summary>
		public List<ListContainer> activatedEffects = new List<ListContainer>();

		/// <summary>
		/// One tracked instance per effect id, so a given id cannot run twice here at once.
		/// </summary>
		private Dictionary<EffectId, GameObject> _currentEffects = new Dictionary<EffectId, GameObject>();
		private float _effectSpeed = 1f;

		/// <summary>
		/// Registers only the prefabs whose EffectView is marked IsCached with the pool, so that
		/// Spawn in CreateEffects can reuse them.
		/// </summary>
		public void AddEffectPrefabToCache()
		{
			Transform prefabTransform = null;
			for(int i = 0; i < activatedEffects.Count; i++)
            {
				for(int li = 0; li < activatedEffects[i].list.Count; li++)
                {
					prefabTransform = activatedEffects[i].list[li].transform;
					if (prefabTransform.GetComponent<EffectView>().IsCached)
					{
						GamePool.instance.AddPrefab(prefabTransform);
					}
				}
            }
		}

		public override float OnEvent(ItemEvents.Event itemEvent)
		{
			float effectDuration = 0.0f;
			try
			{

				// LastHurrah plays effects three times as fast; the speed is shared state read
				// later by CreateEffects and GetEffectDuration.
				if (itemEvent.id == ItemEventId.LastHurrah)
				{
					_effectSpeed = 3;
				}
				else
				{
					_effectSpeed = 1;
				}

				// Event ids with no configured slot are ignored, and the method then returns zero.
				if ((int)itemEvent.id < activatedEffects.Count)
				{
					ComponentEffectView.ListContainer effectContainer = activatedEffects[(int)itemEvent.id];
					if (effectContainer.list.Count > 0)
					{
                        StartCoroutine(DelayEffect(itemEvent, effectContainer.list));
						// For example, at speed 3 with prefab durations 1.5 and 3.0 and a delay of
						// 0.5, this gives 3.0 / 3 + 0.5 = 1.5 seconds.
						effectDuration = GetEffectDuration(effectContainer.list, itemEvent.options) + itemEvent.delay;
					}

					if (ShouldCleanUpAfterRunning(itemEvent))
					{
						// Despawns this whole object once its effects have finished; with an empty
						// list the duration stays 0.
						StartCoroutine(DelayedCleanup(effectDuration));
					}
				}
			}
			catch (Exception)
			{
				var effectContainer = activatedEffects[(int)itemEvent.id];
                Log.Error("ComponentEffectView OnEvent error is active " + this.gameObject.activeInHierarchy + " container " + effectContainer.ToString(), "");
			}

			return effectDuration;
		}

		private bool ShouldCleanUpAfterRunning(ItemEvents.Event itemEvent)
		{
			bool terminate = false;
			if (itemEvent.options.ContainsKey("terminateAfterRunning"))
			{
				terminate = (bool)itemEvent.options["terminateAfterRunning"];
			}
			return terminate;
		}

		private IEnumerator DelayedCleanup(float delay)
		{
			yield return new WaitForSeconds(delay);
			GamePool.instance.Despawn(this.transform, 0f);
        }
        
		private IEnumerator DelayEffect(ItemEvents.Event itemEvent, List<GameObject> list)
		{
            yield return new WaitForSeconds(itemEvent.delay);
            CreateEffects(itemEvent, list);
		}

		private void CreateEffects(ItemEvents.Event itemEvent, List<GameObject> list)
		{
			// Clean up potentially running other Effects
			CleanUp();

			foreach (GameObject targetObject in list)
			{
				EffectView effectView = targetObject.GetComponent<EffectView>();

				// Only start a new instance if has none running of the same type
				if (!HasEffectRunning(effectView.id))
				{
					GameObject go = targetObject;
					go = null;
					if (effectView.IsCached)
					{
						go = GamePool.instance.Spawn(targetObject.transform).gameObject;
					}
					if(null == go)
					{
						go = Instantiate(targetObject, Vector3.zero, Quaternion.identity);
					}
					effectView = go.GetComponent<EffectView>();

					if (effectView != null)
					{
						// Offset
						Vector3 offset = Vector3.zero;
						object value;
						if(itemEvent.options.TryGetValue("offset", out value))
						{
							offset = (Vector3)value;
						}
						go.gameObject.SetActive(true);

						//decide how deep to place the effekt in the transform. local transform, transform.GetChild(0) for nested.
						go.transform.parent = effectView.scope == EffectViewScope.Nested ? transform.GetChild(0).transform : transform;
						go.transform.localPosition = offset ;
						go.transform.localScale = Vector3.one;
						if (effectView.scope == EffectViewScope.Global)
						{
							go.transform.parent = null;
						}
						// Only tracked effects are removed by CleanUp; the others are left to
						// finish by themselves.
						if (!effectView.destroyWhenFinished)
						{
							_currentEffects.Add(effectView.id, go.gameObject);
						}

						// Init Effect
						effectView.Init(itemEvent.options);

						// and finally start it.
						effectView.Run(_effectSpeed);
					}
				}
			}
		}

		private bool HasEffectRunning(EffectId id)
		{
			return _currentEffects.ContainsKey(id);
		}

		// Clean up all running effects
		public void CleanUp()
		{
			// The keys are copied because removing entries while enumerating the dictionary itself
			// would throw.
			List<EffectId> ids = new List<EffectId>(_currentEffects.Keys);

			for(int i = 0; i < ids.Count; i++)
			{
				EffectId id = ids[i];
				GameObject runningEffect = _currentEffects[id];
				// A tracked object already destroyed elsewhere compares equal to null in Unity;
				// its entry is still removed below.
				if (runningEffect != null)
				{
					if(runningEffect.GetComponent<EffectView>().IsCached)
					{
						GamePool.instance.Despawn(runningEffect.transform, 0f);
					}
					else
                    {
						Destroy(runningEffect);
                    }
				}

				_currentEffects.Remove(id);
			}
		}

		private float GetEffectDuration(List<GameObject> list, IDictionary<string, object> options)
		{
			float duration = 0.0F;
			float tmp = 0.0F;
			foreach (GameObject targetObject in list)
			{
				EffectView effectView = targetObject.GetComponent<EffectView>();
				if (effectView != null)
				{
					tmp = effectView.GetDuration(options);
					if (tmp > duration)
					{
						duration = tmp;
					}
				}
			}
			// Scales by the current speed, so OnEvent must set _effectSpeed before calling this.
			return duration / _effectSpeed;
		}

		void OnDestroy()
		{
			// Only forgets the tracked instances and does not despawn them.
			_currentEffects.Clear();
		}
	}
}
