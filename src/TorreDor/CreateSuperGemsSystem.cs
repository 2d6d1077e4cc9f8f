/*
 * Turns a finished match into a special gem at the match's board index, using the count and index
 * from the CreatingSuperGem request. The thresholds from round.GetSpecialLength pick a rainbow, a
 * bomb or a bullet, in that order. When the cell already holds a bomb type, TryAddMergedBomb
 * builds a merged or directional bomb instead of a plain one. In most cases the item ends up
 * placed at the index with an Appear event queued. The cell's previous occupant is marked for
 * recycling, and stats and sound are updated for each special made.
 */
using Entitas;
using strange.extensions.injector;

namespace TorreDor
{
    public class CreateSuperGemsSystem : Hex4System
    {
        [Inject]
        public IItemFactory itemFactory { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public IRoundStats roundStats { get; set; }

        [Inject]
        public IAudioService audioService { get; set; }

        [Inject]
        public IObjectives objectives { get; set; }

        [Inject]
        public IItemHelper itemHelper { get; set; }
        [Inject]
        public InitItemSignal initItem { get; set; }

        protected override int[] GetTypeIds()
        {
            return new[] { CId.CreatingSuperGem };
        }

        /// <summary>
        /// Rebuilds newItem as a bomb, copying the hit points of oldItem, which is the same entity
        /// as newItem when the creating gem already sits at the index. If BombMergeConstants has a
        /// merged type for the pair, that type is used. Otherwise the type stored under "types" in
        /// oldItem's serialization data is used. Both paths place the item on the board, zero its
        /// RegisterObjective amount and carry over the Companion_Skill_Add flag.
        /// </summary>
        void TryAddMergedBomb(Entity oldItem, Entity newItem, int index, ItemTypeId oldItemTypeID, ItemTypeId otherTypeId)
        {
            // Hit points are read before initItem.Dispatch so the value copied comes from the old
            // item's state.
            Hitpoints hitpoints = oldItem.GetComponent<Hitpoints>(CId.Hitpoints);
            string mergedType = BombMergeConstants.GetMergedType(otherTypeId, oldItemTypeID);
            if (!string.IsNullOrEmpty(mergedType))
            {
                initItem.Dispatch(newItem, mergedType, index, new InitItemOptionsVO() { hitpoints = hitpoints.amount, initFromLevelData = false });
                board.SetItemAt(LayerId.Items, newItem, index);
                RegisterObjective registerObjective = newItem.EnsureComponent<RegisterObjective>(CId.RegisterObjective);
                registerObjective.amount = 0;


                if (oldItem.HasComponent(CId.Companion_Skill_Add))
                {
                    newItem.EnsureComponent(CId.Companion_Skill_Add);
                }
                // Returning here keeps the directional fallback below from running after a
                // successful merge.
                return;
            }

            string directionalBombType = oldItem.GetComponent<Serialization>(CId.Serialization).data["types"];
            initItem.Dispatch(newItem, directionalBombType, index, new InitItemOptionsVO() { hitpoints = hitpoints.amount, initFromLevelData = false });
            board.SetItemAt(LayerId.Items, newItem, index);
            RegisterObjective registerObjective2 = newItem.EnsureComponent<RegisterObjective>(CId.RegisterObjective);
            registerObjective2.amount = 0;

            if (oldItem.HasComponent(CId.Companion_Skill_Add))
            {
                newItem.EnsureComponent(CId.Companion_Skill_Add);
            }
        }

        protected override void Process(Entity item)
        {
            // The merge map is initialised on every call, before TryAddMergedBomb can look
            // anything up.
            BombMergeConstants.InitMergeMap();
            // The request is removed right away, so each request is handled at most once,
            // including on the early returns below.
            CreatingSuperGem creatingSuperGem = item.RemoveComponent<CreatingSuperGem>(CId.CreatingSuperGem);
            int count = creatingSuperGem.count;
            int index = creatingSuperGem.index;
            Entity itemAt = board.GetItemAt(LayerId.Items, index);
            // On a blocked cell nothing is built; the creating item is recycled only if it is not
            // the occupant itself.
            if (itemHelper.IsBlocked(index))
            {
                if (itemAt != item)
                {
                    item.AddComponent(CId.Recycle);
                }
                return;
            }
            else
            {
                // A countdown cannon that still has rounds left keeps its cell. The request is
                // dropped without recycling either entity.
                if (itemAt.HasComponent(CId.CountDownCannon))
                {
                    RoundCount roundCount = itemAt.GetComponent<RoundCount>(CId.CountDownCannon);
                    if (roundCount.roundCount > 0)
                    {
                        return;
                    }
                }
                // The old occupant is only marked for recycling; it is still read below to decide
                // on merging.
                if (itemAt != item)
                {
                    itemAt.AddComponent(CId.Recycle);
                }
                // Thresholds are tested from the largest special down. If GetSpecialLength
                // returned 5, 4 and 3, a count of 4 fails the rainbow test and makes a bomb. A
                // count of 2 matches none, yet the item is still placed and gets an Appear event.
                if (count >= round.GetSpecialLength(ItemTypeId.Rainbow))
                {
                    ItemType itemTyp = itemAt.GetComponent<ItemType>(CId.ItemType);

                    // itemTyp can be null, and then a plain special is made instead of a merge.
                    if (itemTyp != null && BombMergeConstants.IsBomb(itemTyp.id))
                    {
                        TryAddMergedBomb(itemAt, item, index, itemTyp.id, ItemTypeId.Rainbow);
                    }
                    else
                    {
                        itemFactory.InitRainbow(item, index);
                    }
                    roundStats.rainbowsCreated++;
                    audioService.Play(AudioId.CreateRainbow);
                }
                else if (count >= round.GetSpecialLength(ItemTypeId.Bomb))
                {
                    ItemType itemTyp = itemAt.GetComponent<ItemType>(CId.ItemType);

                    if (itemTyp != null && BombMergeConstants.IsBomb(itemTyp.id))
                    {
                        TryAddMergedBomb(itemAt, item, index, itemTyp.id, ItemTypeId.Bomb);
                    }
                    else
                    {
                        itemFactory.InitBomb(item, index);

                    }
                    roundStats.bombsCreated++;
                    audioService.Play(AudioId.CreateBomb);
                }
                else if (count >= round.GetSpecialLength(ItemTypeId.Bullet))
                {
                    ItemType itemTyp = itemAt.GetComponent<ItemType>(CId.ItemType);
                    if (itemTyp != null && BombMergeConstants.IsBomb(itemTyp.id))
                    {
                        TryAddMergedBomb(itemAt, item, index, itemTyp.id, ItemTypeId.Bullet);
                    }
                    else
                    {
                        itemFactory.InitBullet(item, index);
                    }
                    roundStats.bulletsCreated++;
                    audioService.Play(AudioId.CreateBullet);
                }
                // This runs for every outcome that reaches it, so the entity at the index is the
                // creating item, not the recycled occupant.
                board.SetItemAt(LayerId.Items, item, index);
                ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                ItemEvents.Event itemEvent = new ItemEvents.Event() { id = ItemEventId.Appear };
                itemEvents.events.Add(itemEvent);
            }
        }
    }
}
