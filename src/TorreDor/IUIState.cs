/*
 * Groups the nested UIState sub-state types as get-only properties, so callers cannot replace them
 * through this interface. addSprite is the one sub-state with a setter, and it sits next to the
 * settable rename flag and two int counters.
 */
using Entitas;

namespace TorreDor
{
	public interface IUIState
	{
		UIState.WorldMap worldMap{get;}
		UIState.AvatarState avatarState{get;}
		UIState.GachaState gachaState{get;}
		UIState.DefeatView defeatViewState{get;}
		UIState.UnlockLevel unlockLevel{get;}
		UIState.VictoryView victoryView{get;}
		UIState.SNSShareState snsShareState{get;}
		UIState.RankState rankState{get;}
		UIState.Game gameState{get;}
		UIState.PopupComplete popupComplete{get;}
		UIState.SerialLevel serialLevel{get;}
        UIState.UniteLinkMission uniteLinkMission { get; }

        UIState.ShopAddSprite addSprite { get; set; }

		bool rename { get; set; }

		int eventCornerLevel{get;set;}
		int serialVicCount{get;set;}
	}
}
