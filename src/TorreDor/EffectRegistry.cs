/*
 * Unity component that, in Awake, indexes the effects array assigned in the inspector by each
 * effect's id, then returns an effect by id. It asserts on duplicate ids and on missing ids.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class EffectRegistry : MonoBehaviour
    {
        private Dictionary<EffectId, EffectView> _map = new Dictionary<EffectId, EffectView>();
        public EffectView[] effects;

        private void Awake()
        {
            for (int i = 0; i < effects.Length; i++)
            {
                EffectView effect = effects[i];
                Log.Assert(!_map.ContainsKey(effect.id), "Duplicated entry in effect registry : " + effect.id);

                // Assigning through the indexer rather than Add means a duplicate id that gets
                // past the assert replaces the earlier entry.
                _map[effect.id] = effect;
            }

        }
        
        public EffectView GetEffect(EffectId id)
        {
            EffectView result = null;
            // The lookup runs only when the assert passes; otherwise null is returned and callers
            // must handle it.
            if (Log.Assert(_map.ContainsKey(id), "Missing effect in registry " + id))
            {
                result = _map[id];
            }
            
            return result;   
        }
    }
}
