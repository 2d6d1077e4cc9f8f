using System;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // Screens opened through their routes from an app started as Unity starts it.
    public class ViewJobTests
    {
        [Fact]
        public void AMissionsLinkOpensTheUnitePopupWhoseLinkClosesItAndTheMissionPanel()
        {
            var app = AppStart.StartOnMap(AppStart.NewSave());
            var flow = app.GetInstance<IUIFlow>();
            var mission = app.GetInstance<IMissionConfigList>().DailyMissionConfigs[0];
            // A new player's map opens on level 1's start screen: closed first.
            AppStart.Tap<PreStartView>(view => view.OnCancel());
            UnityEngine.Object.FindObjectOfType<BottomAppHUDView>().OnMission();
            Boot.Run(60);
            var missions = Array.Find(UnityEngine.Object.FindObjectsOfType<MissionView>(), screen => screen.name == "MissionScreen");
            missions.OnMission();
            Boot.Run(30);
            var mapFree = false;
            app.GetInstance<ForceWorldMapDragSignal>().AddListener((free, by) => mapFree = free && by == "Mission");

            // The row's link button.
            missions.dailyGrid.GetComponentInChildren<MissionItemView>().OnGoToLink();
            Boot.Run(30);
            Assert.EndsWith("|Mission|Unite", flow.screenStack);
            var unite = UnityEngine.Object.FindObjectOfType<UniteView>();
            Assert.Equal(app.GetInstance<ILocalizationService>().GetText(mission.missionKey), unite.descLabel.text);

            AppStart.Tap<UniteView>(view => view.OnLinkTo());
            Boot.Run(60);
            // The popup is gone and the mission panel has slid away, giving the map back its drag.
            Assert.EndsWith("|Mission", flow.screenStack);
            Assert.True(mapFree);
        }
    }
}
