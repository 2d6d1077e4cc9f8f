/*
 * Fires a cross-shaped bullet burst from an activated item. It collects target cells at ranges 1
 * and 2, gives each one a Bullet_Dissolve component with its direction, and hands the targets to
 * the inherited Shoot and delayed animation. It then queues an Activated event, a sound and a
 * destroying Damage on the shooter. The event, the animation and the sound all use the same base
 * delay so they start together.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.injector;

namespace TorreDor
{
    public class CrossShootingSystem : ShootingSystem
    {
        [Inject]
        public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game { get; set; }


        protected override int[] GetTypeIds()
        {
            return new[] { CId.BoardPosition, CId.CrossShooting, CId.Activated };
        }

        protected override void Process(Entity item)
        {
            item.RemoveComponent(CId.CrossShooting);
            int index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
            // A dictionary keyed by cell index means a cell reached twice across both ranges is
            // hit only once, keeping the last direction recorded for it.
            Dictionary<int, int> indicesToDirections = new Dictionary<int, int>();
            for (int r = 1; r < 3; r++)
                CollectIndices(index, r, indicesToDirections, false);
            List<int> indices = new List<int>(indicesToDirections.Keys);
            float baseDelay = 0;
            // The base delay defaults to 0 when the item has no ItemEventsBaseDelay component.
            if (item.HasComponent(CId.ItemEventsBaseDelay))
            {
                baseDelay = item.GetComponent<Delay>(CId.ItemEventsBaseDelay).delay;
            }
            for (int i = 0; i < indices.Count; i++)
            {
                Entity targetItem = board.GetItemAt(LayerId.Items, indices[i]);
                int direction = indicesToDirections[indices[i]];
                Bullet_Dissolve bullet_Dissolve = targetItem.EnsureComponent<Bullet_Dissolve>(CId.Bullet_Activated);
                bullet_Dissolve.direction = direction;
            }
            Shoot(index, indices, true);
            animationHelper.AddDelayedAnimation(index, indices, settings.bulletAnimationDelay, baseDelay);
            ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            ItemEvents.Event itemEvent = new ItemEvents.Event() { id = ItemEventId.Activated };
            // The view gets the two diagonal directions, plus the blocked directions that
            // board.AddBlockDirs collects into ex_scan for each of them.
            itemEvent.options["directions"] = new int[] { BoardNeighbors.NORTH_WEST, BoardNeighbors.NORTH_EAST };
            itemEvent.delay = baseDelay;

            List<int> ex_scan = new List<int>();
            board.AddBlockDirs(index, BoardNeighbors.NORTH_WEST, ex_scan);
            board.AddBlockDirs(index, BoardNeighbors.NORTH_EAST, ex_scan);

            itemEvent.options["ex_direction"] = ex_scan;
            itemEvents.events.Add(itemEvent);
            PlaySound playSound = item.AddComponent<PlaySound>(CId.PlaySound);
            playSound.audioId = AudioId.Bulletstar;
            playSound.delay = baseDelay;
            // Setting destroy means the shooter removes itself through the damage pass after
            // firing.
            item.EnsureComponent<Damage>(CId.Damage).destroy = true;
            // The companion flag is reported once and then removed, so a later activation does not
            // count it again.
            if (item.HasComponent(CId.Companion_Skill_Add))
            {
                passiveSkillDataPerRound_Game.UpdateCompanionFlag();
                item.RemoveComponent(CId.Companion_Skill_Add);
            }
        }

    }
}
