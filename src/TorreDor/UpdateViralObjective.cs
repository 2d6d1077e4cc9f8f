/*
 * When viral items are an objective, sets the level's viral target to the virals still on the
 * board plus those objectives has already counted; for example, 3 on the board and 5 counted give
 * 8. Other levels are left unchanged.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
    public class UpdateViralObjective : Command
    {
        [Inject]
        public ILevel level { get; set; }

        [Inject]
        public IObjectives objectives {get;set;}

        [Inject]
        public IItemHelper itemHelper {get;set;}

        public override void Execute()
        {
            if (level.IsObjectiveType(ItemTypeId.Viral))
            {
                var virals = itemHelper.GetIndices(ItemTypeId.Viral);
                level.typeWinningConditions[ItemTypeId.Viral] = virals.Count + objectives.GetTypeCount(ItemTypeId.Viral);
            }
        }
    }
}
