/*
 * Replaces the item in each cell handed to HandleColor with a freshly initialized item of the
 * injected type spawned from startIndex, or only hits the cell when it is blocked or marked
 * against rain spawning. New items arrive one after another: each move starts one
 * rainItemSpawnDuration after the previous one, tracked in _currentDelay, which Execute resets
 * before running the base command.
 */
using Entitas;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class SpawnItemOnColors : HandleColors
    {
        [Inject] public string itemType { get; set; }
        [Inject] public int startIndex { get; set; }
        [Inject] public HitAllLayersSignal hitAllLayers { get; set; }
        [Inject] public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }
        [Inject] public DissolveItemSignal dissolveItem { get; set; }
        [Inject] public InitItemSignal initItem { get; set; }
        [Inject] public IItemHelper itemHelper { get; set; }
        [Inject] public MoveItemToSignal moveItemTo { get; set; }
        [Inject] public ISettings settings { get; set; }

        private float _currentDelay;

        public override void Execute()
        {
            _currentDelay = 0f;
            base.Execute();
        }

        protected override void HandleColor(int index)
        {
            if (itemHelper.IsBlocked(index) || board.GetItemAt(LayerId.Items, index).HasComponent(CId.PreventRainSpawning))
            {
                Entity item = board.GetItemAt(LayerId.Items, index);
                // Blocked cells holding a countdown cannon or a SpawnItemByChangeType item are
                // left untouched; other blocked or marked cells are only hit.
                if (item.HasComponent(CId.CountDownCannon) || item.HasComponent(CId.SpawnItemByChangeType))
                {
                    return;
                }

                hitAllLayers.Dispatch(index, false);
                return;
            }

            Entity entity = board.GetItemAt(LayerId.Items, index);

            bool companion_Skill_Add = false;
            // A Companion_Skill_Add marker on the item at startIndex is carried over to each
            // spawned item.
            if (board.GetItemAt(LayerId.Items, startIndex).HasComponent(CId.Companion_Skill_Add))
            {
                companion_Skill_Add = true;
            }

            Delay delay = entity.EnsureComponent<Delay>(CId.ItemEventsBaseDelay);
            delay.delay += _currentDelay;

            // The old item is scored and removed with its view kept and without a follow-up spawn,
            // then dissolved.
            removeAndScoreItem.Dispatch(entity, new RemoveAndScoreItem.Options()
                                                {
                                                    removeView = false,
                                                    spawnItem = false
                                                });
            dissolveItem.Dispatch(entity);

            // The slot is read again after removal and dissolving, and whatever it now holds is
            // initialized as the new item.
            Entity spawnItem = board.GetItemAt(LayerId.Items, index);
            initItem.Dispatch(spawnItem, this.itemType, startIndex, new InitItemOptionsVO { initFromLevelData = false });

            if (companion_Skill_Add)
            {
                spawnItem.AddComponent(CId.Companion_Skill_Add);
                companion_Skill_Add = false;
            }

            if (spawnItem.HasComponent(CId.Exploding))
            {
                spawnItem.GetComponent<Exploding>(CId.Exploding).amount = 1;
            }

            spawnItem.AddComponent(CId.PreventScoring);
            spawnItem.AddComponent<Activated>(CId.Activated);

            moveItemTo.Dispatch(spawnItem, index, settings.rainItemSpawnDuration, false);

            Moving moving = spawnItem.GetComponent<Moving>(CId.Moving);
            // With a duration of 0.1 and three cells, the moves start at 0, 0.1 and 0.2.
            moving.delay = _currentDelay;

            _currentDelay += settings.rainItemSpawnDuration;

            // Every spawned item's base event delay is the duration times the number of
            // colorIndices, 0.3 for three cells at 0.1, which matches the time the last move ends.
            spawnItem.EnsureComponent<Delay>(CId.ItemEventsBaseDelay).delay = settings.rainItemSpawnDuration * colorIndices.Count;
        }
    }
}
