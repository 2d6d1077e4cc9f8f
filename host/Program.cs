// The host: it plays Unity's part and no more. It builds each scene's root objects (the scenes themselves are not
// written: a scene here is the list of its root objects and the classes of their components), runs the frames and
// prints the log. `dotnet run --project host [-- SCENE]` starts the app from the Splash scene (or the scene named);
// `-- --headless` starts HeadlessAppView as a headless run does; `-- --play` also plays the player's part (below): it
// plays the current level to its results screen, prints the result and ends the run back on the map.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TorreDor.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var headless = Array.IndexOf(args, "--headless") >= 0;
            var scene = "Splash";
            foreach (var arg in args)
            {
                if (!arg.StartsWith("--"))
                {
                    scene = arg;
                }
            }
            Boot.Setup(Path.Combine(Boot.RepoRoot(), "host", "save"));
            if (headless)
            {
                return Headless.Run(args);
            }
            // The game's log handler (set by AppView) writes nothing in this build; the host prints what it is given.
            TorreDor.Log.OnLog += (message, severity) =>
            {
                if (TorreDor.Log.logHandler != null)
                {
                    Console.WriteLine("[" + severity + "] " + message);
                }
            };
            var play = Array.IndexOf(args, "--play") >= 0;
            if (play)
            {
                var player = new GameObject("Player");
                UnityEngine.Object.DontDestroyOnLoad(player);
                player.AddComponent<Player>();
            }
            Boot.LoadScene(scene);
            Boot.Run(play ? 9000 : 600);
            return 0;
        }
    }

    public static class Boot
    {
        // Each scene's root objects: name, tag and the classes of their components, as the scene file would hold them.
        public static readonly Dictionary<string, SceneRoot[]> scenes = new Dictionary<string, SceneRoot[]>
        {
            { "Splash", new[] { new SceneRoot("Splash", null, "SplashLoading") } },
            // No class of the scene the code loads to restart (after GM level commands or a hot update) ships: it starts the
            // app over, as the splash scene does.
            { "Restart", new[] { new SceneRoot("Splash", null, "SplashLoading") } },
            { "Loading", new[] { new SceneRoot("Loading", null, "LoadingHandler"),
                new SceneRoot("LoadingView", null, "TorreDor.LoadingView", "LoadingProgress"), new SceneRoot("IAPService", null, "TorreDor.IAPService") } },
            { "Main", new[] {
                // The services start (Start) before AppView's context runs its sync init, which reads their data.
                new SceneRoot("Services", "Services", "TorreDor.TickService", "TorreDor.LifeCycleService", "TorreDor.TrackingService",
                    "TorreDor.SbsCoreService", "TorreDor.ConfigService", "TorreDor.UserDataService", "TorreDor.CommandBucketService",
                    "TorreDor.LocalizationService", "TorreDor.FacebookService", "TorreDor.FacebookImageService", "TorreDor.FriendScoresService", "TorreDor.NotificationService",
                    "TorreDor.ImageCachingService", "TorreDor.AudioService", "TorreDor.AchievementsService", "Pitaya.Services.PitayaService",
                    "TorreDor.AdService"),
                new SceneRoot("AppView", null, "TorreDor.AppView"),
                new SceneRoot("GlobalSinglton", null, "TorreDor.GlobalSinglton"),
                new SceneRoot("UI Root", null, "TorreDor.NGUIRootView"),
                new SceneRoot("Main Camera", "MainCamera", "UnityEngine.Camera") } },
            { "EditorLoader", new[] { new SceneRoot("EditorLoader", null, "EditorLoader") } },
            { "HotUpdateTest", new[] { new SceneRoot("HotUpdateTest", null, "HotUpdateTest") } },
            { "TestBehaviourTree", new[] { new SceneRoot("TestBehaviourTree", null, "TestBehaviourTree") } },
        };

        // The parts the code reads off prefabs that are not views (no art ships: a prefab loads as a blank placeholder):
        // the prefab's Resources path, then what it holds.
        public static readonly Dictionary<string, Action<string, GameObject>> prefabs = new Dictionary<string, Action<string, GameObject>>
        {
            // A world map page: a widget (the page fades in and out as it turns), its path with nodes "1".."12" (sprites)
            // and its first level.
            { @"^Prefabs/UI/NGUI/WorldMap/Map(\d+)$", (path, go) =>
                {
                    SceneRoot.Add(go, "UIWidget", path);
                    var map = (TorreDor.WorldMapPath_New)SceneRoot.Add(go, "TorreDor.WorldMapPath_New", path);
                    map.startLevel = (int.Parse(Regex.Match(path, @"\d+$").Value) - 1) * WorldMapList.LEVEL_NUM_PER_MAP + 1;
                    var nodes = SceneRoot.Child(go, "nodes", path);
                    SceneRoot.Add(nodes, "WorldMapPathNodes", path + "/nodes");
                    for (var i = 1; i <= WorldMapList.LEVEL_NUM_PER_MAP; i++)
                    {
                        SceneRoot.Add(SceneRoot.Child(nodes, i.ToString(), path + "/nodes"), "UISprite", path + "/nodes/" + i);
                    }
                    // Pages 1 and 2 hold the mini level node of mini character 1 and 2 (the two in minicharinfo).
                    var page = int.Parse(Regex.Match(path, @"\d+$").Value);
                    if (page <= 2)
                    {
                        ((TorreDor.WorldMapMiniLevelView)SceneRoot.Add(SceneRoot.Child(go, "miniLevel", path), "TorreDor.WorldMapMiniLevelView", path + "/miniLevel")).miniID = page;
                    }
                    // A page holds the corner of each corner unlock (unlock config) at one of its levels; the corner
                    // opens when that level is reached.
                    foreach (var level in TorreDor.ModelInstance.Instance.unlockConfigList.unlockCornerDic.Keys)
                    {
                        if (level >= map.startLevel && level < map.startLevel + WorldMapList.LEVEL_NUM_PER_MAP)
                        {
                            var corner = (TorreDor.WorldMapCorner)SceneRoot.Add(SceneRoot.Child(go, "corner" + level, path), "TorreDor.WorldMapCorner", path + "/corner" + level);
                            corner.open_threshold = level;
                            corner.isCallbackInvoke = true;
                        }
                    }
                    // A page holds the gate node of each of its levels in level_lock (the path puts it at its level).
                    var unlocks = UnityEngine.Object.FindObjectOfType<TorreDor.AppView>().context.injectionBinder.GetInstance<TorreDor.ILevelUnlockList>();
                    var gates = new List<TorreDor.WorldMapLevelLockView>();
                    for (var level = map.startLevel; level < map.startLevel + WorldMapList.LEVEL_NUM_PER_MAP; level++)
                    {
                        if (unlocks.GetLevelUnlockConfig(level) != null)
                        {
                            var gate = (TorreDor.WorldMapLevelLockView)SceneRoot.Add(SceneRoot.Child(go, "lock" + level, path), "TorreDor.WorldMapLevelLockView", path + "/lock" + level);
                            gate.levelNum = level;
                            gates.Add(gate);
                        }
                    }
                    map.unlockLevelNodes = gates.ToArray();
                } },
            // An event map (by its map id): one page "Map1" with its path's nodes "1".."12" (the event's levels), its long
            // challenge (a door, a tip panel and a progress node for each of the challenge's three levels) and its treasure
            // level (level index 3000, played once a day after the event's first level is won).
            { @"^Prefabs/UI/NGUI/EventWorldMap/\d+$", (path, go) =>
                {
                    var page = SceneRoot.Child(go, "Map1", path);
                    var nodes = SceneRoot.Child(page, "nodes", path + "/Map1");
                    SceneRoot.Add(nodes, "WorldMapPathNodes", path + "/Map1/nodes");
                    for (var i = 1; i <= LevelType.EVENT_LEVEL_COUNT; i++)
                    {
                        SceneRoot.Add(SceneRoot.Child(nodes, i.ToString(), path + "/Map1/nodes"), "UISprite", path + "/Map1/nodes/" + i);
                    }
                    var challenge = (LongChallengeLevelView)SceneRoot.Add(SceneRoot.Child(page, "longChallenge", path + "/Map1"), "LongChallengeLevelView", path + "/Map1/longChallenge");
                    foreach (var node in SceneRoot.Children(challenge.PanelLevels, path + "/Map1/longChallenge/PanelLevels", "node", 3))
                    {
                        SceneRoot.Add(node, "LongChallengeLevelNode", path + "/Map1/longChallenge/PanelLevels/" + node.name);
                    }
                    var treasure = (WorldMapRewardLevel)SceneRoot.Add(SceneRoot.Child(page, "rewardLevel", path + "/Map1"), "WorldMapRewardLevel", path + "/Map1/rewardLevel");
                    treasure.levelId = treasure.LevelIDCountDown = LevelType.TREASURE_BASE_LEVEL;
                    treasure.UnlockLevelId = LevelType.EVENT_AREAR_START_LEVEL + 1;
                    // Its special level node (level index 4000) and its serial node (level indices 5000 and 5001, a dot
                    // each), both opened by the event's first level.
                    var special = (TorreDor.WorldMapEventSpecialLevelView)SceneRoot.Add(SceneRoot.Child(page, "specialLevel", path + "/Map1"), "TorreDor.WorldMapEventSpecialLevelView", path + "/Map1/specialLevel");
                    special.levelId = 4000;
                    special.preLevelId = LevelType.EVENT_AREAR_START_LEVEL;
                    var serial = (TorreDor.WorldMapSerialLevelView)SceneRoot.Add(SceneRoot.Child(page, "serialLevel", path + "/Map1"), "TorreDor.WorldMapSerialLevelView", path + "/Map1/serialLevel");
                    serial.serialLevels = new List<int> { 5000, 5001 };
                    serial.preLeveID = LevelType.EVENT_AREAR_START_LEVEL;
                    foreach (var dot in SceneRoot.Children(serial.gameObject, path + "/Map1/serialLevel", "level", 2))
                    {
                        serial.levelObj.Add(dot);
                        SceneRoot.Add(dot, "UISprite", path + "/Map1/serialLevel/" + dot.name);
                    }
                } },
            { "/EventWorldMapView/levelNode$", (path, go) => SceneRoot.Add(go, "TorreDor.WorldMapLevelView_New", path) },
            // The event map chooser: a button for each event map kind, in the order of the event map ids.
            { "^Prefabs/UI/NGUI/EventMapSelectScreen/EventMapSelectView$", (path, go) =>
                {
                    var view = (TorreDor.EventMapSelectView)SceneRoot.Add(go, "TorreDor.EventMapSelectView", path);
                    var kinds = new[] { ActivityType.DefaultEventMap, ActivityType.EventMap2, ActivityType.EventMap3 };
                    view.mapItems = Array.ConvertAll(SceneRoot.Children(go, path, "mapItem", kinds.Length),
                        item => (TorreDor.EventMapSelectItemView)SceneRoot.Add(item, "TorreDor.EventMapSelectItemView", path + "/" + item.name));
                    for (var i = 0; i < kinds.Length; i++)
                    {
                        view.mapItems[i].eventType = kinds[i];
                    }
                } },
            // The tip over a map's locked door: stars reached and needed.
            { "^Prefabs/UI/NGUI/WorldMap/(Tip|TipLongChallenge)$", (path, go) => SceneRoot.Add(go, "MiniStarTip", path) },
            // The map screen takes the finger's drags across it (its recognizer's drags go to the screen's OnDrag).
            { "^Prefabs/UI/GUIScript/WorldMap/WorldMapView_New$", (path, go) => go.AddComponent<TorreDor.WorldMapView_New>().dragRecogizer = go.AddComponent<DragRecognizer>() },
            // The map list with its page count (the code keeps map pages 1-36 in Resources and 40 on in bundles).
            { "/mapList$", (path, go) => ((WorldMapList)SceneRoot.Add(go, "WorldMapList", path)).MAX_MAP_NUM = 40 },
            { "/mapList/levelNode$", (path, go) => SceneRoot.Add(go, "TorreDor.WorldMapLevelView_New", path) },
            { "/mapList/(picBubblePreb|heartBubblePreb)$", (path, go) => SceneRoot.Add(go, "WorldMapBubbleInfo", path) },
            // The theme jump list's item model, copied for each theme reached.
            { "/ThemeJumpView/themeItemPrefab$", (path, go) => SceneRoot.Add(go, "ThemeItem", path) },
            // A friend's head on the map, beside the level the friend has reached.
            { "/friendPrefab$", (path, go) => SceneRoot.Add(go, "ScoreRankPlayer", path) },
            // A row of the level's score ranking, spawned from the scene's "UIPrefab" pool.
            { "/ScoreRankView/playerPrefab$", (path, go) => PathologicalGames.PoolManager.Pools["UIPrefab"].prefabs[go.name] = SceneRoot.Add(go, "ScoreRankPlayer", path).transform },
            // The level start screen's three stars, reached and target.
            { "^Prefabs/UI/NGUI/PreStartScreen/PreStartView$", (path, go) =>
                {
                    var view = (TorreDor.PreStartView)SceneRoot.Add(go, "TorreDor.PreStartView", path);
                    view.reachedStars = SceneRoot.Children(go, path, "reachedStars", 3);
                    view.targetStars = SceneRoot.Children(go, path, "targetStars", 3);
                    // The recommended avatar sits in a group of its own, which is shown and hidden.
                    var group = SceneRoot.Child(go, "recommend", path);
                    view.recommendAvatar = (UISprite)SceneRoot.Add(SceneRoot.Child(group, "recommendAvatar", path + "/recommend"), "UISprite", path + "/recommend/recommendAvatar");
                    // The four pre-boost slots (the level's items; the fourth takes the dice's), and the serial-victory
                    // box's reward groups of one, two and three items.
                    view.buffItemController = BuffItems(go, path, 4);
                    view.itemsOne = Items(go, path, "itemsOne", 1);
                    view.itemsTwo = Items(go, path, "itemsTwo", 2);
                    view.itemsThree = Items(go, path, "itemsThree", 3);
                } },
            // The mini level start screen's three pre-boost slots (the mini level's items).
            { "^Prefabs/UI/NGUI/MiniPreStartScreen/MiniPreStartView$", (path, go) =>
                ((TorreDor.MiniPreStartView)SceneRoot.Add(go, "TorreDor.MiniPreStartView", path)).buffItemController = BuffItems(go, path, 3) },
            // An objective's icon: a sprite with its view.
            { "/objectiveIconPrefab$", (path, go) =>
                {
                    SceneRoot.Add(go, "UISprite", path);
                    // The in-game HUD's icons also play their collect animation.
                    SceneRoot.Add(go, path.EndsWith("/objectiveIconsContainer/objectiveIconPrefab") ? "TorreDor.ObjectiveViewStage" : "ObjectiveView", path);
                } },
            { "/(PreStartView|GetEnergyView|SendHeartAvatarView)/vedioAdCollider$", (path, go) => SceneRoot.Add(go, "UISprite", path) },
            // The top bar's buttons take clicks (the shop dialogs switch their colliders off while they are up).
            { "/AppHUDView/(addCoinButton|addCurrencyButton|addEnergyButton|settingButton)$", (path, go) => SceneRoot.Add(go, "UnityEngine.BoxCollider", path) },
            // The top bar is kept in the scene's "UIPrefab" pool: hidden (in a level) it is despawned, not destroyed, so the
            // add buttons the shops switch stay.
            { "^Prefabs/UI/NGUI/AppHUDScreen/AppHUDView$", (path, go) => PathologicalGames.PoolManager.Pools["UIPrefab"].prefabs[go.name] = go.transform },
            // A diamond package shop item: four reward slots (each an icon in a slot that is shown or hidden, and a count)
            // and a buy button that takes clicks.
            { "/DiamondPackagesShopView/itemModel$", (path, go) =>
                {
                    var item = (TorreDor.DiamondPackagesShopItemView)SceneRoot.Add(go, "TorreDor.DiamondPackagesShopItemView", path);
                    foreach (var slot in SceneRoot.Children(go, path, "reward", 4))
                    {
                        item.rewardItems.Add(new TorreDor.DiamondPackagesShopItemView.RewardItem
                        {
                            icon = (UI2DSprite)SceneRoot.Add(SceneRoot.Child(slot, "icon", path + "/" + slot.name), "UI2DSprite", path + "/" + slot.name + "/icon"),
                            rewardCount = (UILabel)SceneRoot.Add(SceneRoot.Child(slot, "count", path + "/" + slot.name), "UILabel", path + "/" + slot.name + "/count"),
                        });
                    }
                } },
            { "/DiamondPackagesShopView/itemModel/buttonClickBuy$", (path, go) => SceneRoot.Add(go, "UnityEngine.BoxCollider", path) },
            { "/UIAnimationScreen/(.*/)?heartSprite$", (path, go) => SceneRoot.Add(go, "UnityEngine.Animation", path) },
            // The lucky bonus movies and the avatars' frame animations.
            { "^Prefabs/UI/NGUI/LuckyBonus/RundamBonus_", (path, go) => SceneRoot.Add(go, "GAF.Core.GAFMovieClip", path) },
            // An avatar's frame animation draws its layers on numbered sprites "0".."6", their shadows on "7".."13" and
            // the body's shadow on "14".
            { @"^Prefabs/Avatar/\d+$", (path, go) =>
                {
                    for (var i = 0; i < 15; i++)
                    {
                        var layer = SceneRoot.Child(go, i.ToString(), path);
                        SceneRoot.Add(layer, "UISprite", path + "/" + i);
                        SceneRoot.Add(layer, "UISpriteAnimation", path + "/" + i);
                    }
                    SceneRoot.Add(go, "TorreDor.FrameAnimation", path);
                } },
            { "/StartDiceView/item_sprite_m$", (path, go) => SceneRoot.Add(go, "UnityEngine.Animation", path) },
            // The board takes the finger's drags and taps (its touch colliders are what the finger lands on).
            { "^Prefabs/Game/Board$", (path, go) =>
                {
                    go.AddComponent<DragRecognizer>();
                    go.AddComponent<TapRecognizer>();
                } },
            // The won banner's "yeah" skeleton plays its animation once when it shows, then the banner goes on.
            { "/WonBannerView/yeah_ske$", (path, go) =>
                {
                    var skeleton = (Spine.Unity.SkeletonAnimation)SceneRoot.Add(go, "Spine.Unity.SkeletonAnimation", path);
                    skeleton.skeletonDataAsset = new Spine.Unity.SkeletonDataAsset();
                    skeleton.skeletonDataAsset.durations["animation"] = 1.5f;
                    go.AddComponent<SpineStartAnimation>().animationName = "animation";
                } },
            // The results screen: its panel fades in and the next corner's progress slides in; the avatars' victory
            // skeletons by avatar kind (id / 1000); the reward groups of one, two and three items.
            { "^Prefabs/UI/NGUI/VictoryScreen/VictoryView$", (path, go) =>
                {
                    var view = (TorreDor.VictoryView)SceneRoot.Add(go, "TorreDor.VictoryView", path);
                    SceneRoot.Add(view.panelNode, "TweenAlpha", path + "/panelNode");
                    SceneRoot.Add(view.nextCornerNode, "TweenPosition", path + "/nextCornerNode");
                    view.clearSumikkos = Array.ConvertAll(SceneRoot.Children(go, path, "clearSumikko", 5),
                        sumikko => (Spine.Unity.SkeletonAnimation)SceneRoot.Add(sumikko, "Spine.Unity.SkeletonAnimation", path + "/" + sumikko.name));
                    view.itemsOne = Items(go, path, "itemsOne", 1);
                    view.itemsTwo = Items(go, path, "itemsTwo", 2);
                    view.itemsThree = Items(go, path, "itemsThree", 3);
                } },
            // The results screen's treasure box row, copied for each box a treasure level gives.
            { "/VictoryView/treasureBoxItem$", (path, go) => SceneRoot.Add(go, "TorreDor.VictoryTreasureLevelitem", path) },
            // The defeat screen's avatars' losing skeletons, by avatar kind (id / 1000).
            { "^Prefabs/UI/NGUI/DefeatScreen/DefeatView$", (path, go) =>
                ((TorreDor.DefeatView)SceneRoot.Add(go, "TorreDor.DefeatView", path)).movieClips = Array.ConvertAll(SceneRoot.Children(go, path, "movieClip", 5),
                    clip => (Spine.Unity.SkeletonAnimation)SceneRoot.Add(clip, "Spine.Unity.SkeletonAnimation", path + "/" + clip.name)) },
            { "^Prefabs/Game/GameContext/boardShine$", (path, go) => SceneRoot.Add(go, "UnityEngine.Animation", path) },
            // The continue screens' character (out of moves, climber at the top): a skeleton.
            { "^Prefabs/UI/Spine_Prefab/continue$", (path, go) => SceneRoot.Add(go, "Spine.Unity.SkeletonAnimation", path) },
            // A mini character's rescue animation on the mini level screen: a skeleton.
            { @"^Prefabs/Avatar/Mini/\d+_rescue$", (path, go) => SceneRoot.Add(go, "Spine.Unity.SkeletonAnimation", path) },
            // The mini results screen: its panel fades in; its avatar's victory skeleton (clear_ + avatar kind).
            { "^Prefabs/UI/NGUI/MiniVictoryScreen/MiniVictoryView$", (path, go) =>
                SceneRoot.Add(((TorreDor.MiniVictoryView)SceneRoot.Add(go, "TorreDor.MiniVictoryView", path)).panelNode, "TweenAlpha", path + "/panelNode") },
            { @"^Prefabs/UI/NGUI/VictoryScreen/clear_\d+$", (path, go) => SceneRoot.Add(go, "Spine.Unity.SkeletonAnimation", path) },
            { "^Prefabs/Game/GameHUD/GameHUDView/(cascadeMessageLabel|hintMessageLabel)$", (path, go) => SceneRoot.Add(go, "UnityEngine.Animation", path) },
            // The HUD's three score stars, and the three stars that fly when the level is won.
            { "^Prefabs/Game/GameHUD/GameHUDView/scoreView$", (path, go) =>
                {
                    var view = (TorreDor.ScoreView)SceneRoot.Add(go, "TorreDor.ScoreView", path);
                    view.starViews = Array.ConvertAll(SceneRoot.Children(go, path, "star", 3),
                        star => (TorreDor.StarView)SceneRoot.Add(star, "TorreDor.StarView", path + "/" + star.name));
                } },
            // The invite screen's reward slots: three for invite counts, three for invited friends' levels.
            { "^Prefabs/UI/NGUI/ShareScreen/ShareView$", (path, go) =>
                {
                    var view = (TorreDor.ShareView)SceneRoot.Add(go, "TorreDor.ShareView", path);
                    view.numAwards = Slots(go, path, "numAward");
                    view.levelAwards = Slots(go, path, "levelAward");
                } },
            { "^Prefabs/UI/NGUI/UIAnimationScreen$", (path, go) =>
                {
                    var view = (TorreDor.UIAnimationView)SceneRoot.Add(go, "TorreDor.UIAnimationView", path);
                    view.flyStarAnimators = Array.ConvertAll(SceneRoot.Children(go, path, "flyStar", 3),
                        star => (Animator)SceneRoot.Add(star, "UnityEngine.Animator", path + "/" + star.name));
                } },
            { "/IntroView/buttons$", (path, go) => SceneRoot.Add(go, "UnityEngine.Animator", path) },
            // The network overlay's panels are shown through their animators.
            { "/NetScoutScreen/(waitNode|errorNode|kickoutNode|maintainNode)$", (path, go) => SceneRoot.Add(go, "UnityEngine.Animator", path) },
            // The game screen holds the "Gems" spawn pool, whose prefabs include the layer a board item draws a sprite on.
            // Its container view comes first (the screen's view): it hides the game when the screen leaves the stack and
            // shows it, its context started again, when it comes back.
            { "^Prefabs/Game/GameContext$", (path, go) =>
                {
                    go.AddComponent<GemsPool>();
                    SceneRoot.Add(go, "TorreDor.GameContainerView", path);
                } },
            // The boosts bar's buttons are named by their stage item's place, "1".."4" (the bar reads the name on a tap).
            { "^Prefabs/Game/GameContext/thisBoostsView$", (path, go) =>
                {
                    for (var i = 1; i <= 4; i++)
                    {
                        SceneRoot.Child(go, i.ToString(), path);
                    }
                } },
            { "^Prefabs/Game/Gems/BoardItemLayer$", (path, go) => go.AddComponent<SpriteRenderer>() },
            // A board cell's touch collider knows its cell.
            { "^Prefabs/Game/TouchCollider$", (path, go) => go.AddComponent<TouchIndex>() },
            // A board item's layers go under its first child.
            { "^Prefabs/Game/Items/[^/]+$", (path, go) => SceneRoot.Child(go, "layers", path) },
            // The banner picker's item model: one banner choice, copied for each banner the player owns.
            { "/BannerSettingView/ItemModel$", (path, go) => SceneRoot.Add(go, "BannerSettingItem", path) },
            // The event shop holds its item tips, and its item model (one item, copied for each item on sale).
            { "/EventShopScreen/EventShopView$", (path, go) => SceneRoot.Add(go, "EventShopItemTips", path) },
            { "/EventShopView/EventShopItemViewPrefab$", (path, go) => SceneRoot.Add(go, "TorreDor.EventShopItemView", path) },
            // The gacha screen's credit exchange: a panel shown through its animator, with three items to pick from, each a
            // picture in an object that animates in.
            { "^Prefabs/UI/NGUI/GachaScreen/GachaView$", (path, go) =>
                {
                    var view = (TorreDor.GachaView)SceneRoot.Add(go, "TorreDor.GachaView", path);
                    SceneRoot.Add(view.creditExchageView, "UnityEngine.Animator", path + "/creditExchageView");
                    var items = SceneRoot.Children(view.creditExchageView, path + "/creditExchageView", "item", 3);
                    view.exchangeItemsAnimation = Array.ConvertAll(items, item => (Animation)SceneRoot.Add(item, "UnityEngine.Animation", path + "/creditExchageView/" + item.name));
                    view.creditExchageItems = Array.ConvertAll(items, item =>
                        (UITexture)SceneRoot.Add(SceneRoot.Child(item, "icon", path + "/creditExchageView/" + item.name), "UITexture", path + "/creditExchageView/" + item.name + "/icon"));
                } },
            // The mission screen (its view on the prefab itself): the list's scroll view (a panel) sits in two nodes of
            // the screen, as the view scales the list's clip by its fourth ancestor. The row and tab models are copied
            // for each mission and each tab; a row's progress sits in a bar of its own (shown and hidden), its claim
            // button is a sprite that takes clicks.
            { "^Prefabs/UI/NGUI/MissionScreen$", (path, go) =>
                {
                    var view = (TorreDor.MissionView)SceneRoot.Add(go, "TorreDor.MissionView", path);
                    var list = SceneRoot.Child(SceneRoot.Child(go, "panel", path), "list", path + "/panel");
                    view.scrollView.transform.SetParent(list.transform, false);
                    SceneRoot.Add(view.scrollView.gameObject, "UIPanel", path + "/scrollView");
                } },
            { "/MissionScreen/missionPrefab$", (path, go) =>
                {
                    var row = (TorreDor.MissionItemView)SceneRoot.Add(go, "TorreDor.MissionItemView", path);
                    row.progress.transform.SetParent(SceneRoot.Child(go, "progressBar", path).transform, false);
                } },
            { "/MissionScreen/(missionPrefab|payCheckPrefab|totalCollectPrefab)/getBt$", (path, go) =>
                {
                    SceneRoot.Add(go, "UISprite", path);
                    SceneRoot.Add(go, "UnityEngine.BoxCollider", path);
                } },
            // The pay-check and total-collect row models, copied for each row of their tabs; a claim relabels the row's
            // claim button, which holds its label.
            { "/MissionScreen/payCheckPrefab$", (path, go) => SceneRoot.Add(go, "TorreDor.PayCheckMissionItemView", path) },
            { "/MissionScreen/totalCollectPrefab$", (path, go) => SceneRoot.Add(go, "TorreDor.TotalCollectMissionItemView", path) },
            { "/MissionScreen/(payCheckPrefab|totalCollectPrefab)/getBt$", (path, go) => SceneRoot.Add(SceneRoot.Child(go, "label", path), "UILabel", path + "/label") },
            { "/MissionScreen/tabPrefab$", (path, go) => SceneRoot.Add(go, "TorreDor.PayCheckTab", path) },
            // The claim-all screen's reward row model, copied for each reward given.
            { "/MissionAwardScreen/rewardPrefab$", (path, go) => SceneRoot.Add(go, "TorreDor.MissionRewardItem", path) },
            // The puzzle album: on its shelf a cover for each theme's book, and the books: a catalog page (its page model
            // copied for each page), then five pages of four pictures.
            { "^Prefabs/UI/NGUI/PuzzleScreen/PuzzleView$", (path, go) =>
                {
                    var view = (TorreDor.PuzzleView)SceneRoot.Add(go, "TorreDor.PuzzleView", path);
                    var themes = TorreDor.ModelInstance.Instance.themeLevelList.themeLevels;
                    view.covers = new PuzzleBookCover[themes.Count];
                    view.books = new PuzzleBook[themes.Count];
                    for (var i = 0; i < themes.Count; i++)
                    {
                        view.covers[i] = (PuzzleBookCover)SceneRoot.Add(SceneRoot.Child(view.shelfNode, "cover" + i, path + "/shelfNode"), "PuzzleBookCover", path + "/shelfNode/cover" + i);
                        view.covers[i].bookIndex = themes[i].themeID;
                        var book = view.books[i] = (PuzzleBook)SceneRoot.Add(SceneRoot.Child(go, "book" + i, path), "PuzzleBook", path + "/book" + i);
                        book.bookIndex = themes[i].themeID;
                        book.catalogPageNum = 1;
                        book.totalPage = 6;
                        book.puzzlePicsGroup = Array.ConvertAll(SceneRoot.Children(book.pageNode, path + "/book" + i + "/pageNode", "pic", 4),
                            pic => (PuzzlePic)SceneRoot.Add(pic, "PuzzlePic", path + "/book" + i + "/pageNode/" + pic.name));
                        // A picture's reveal, once played, uncovers the picture.
                        foreach (var pic in book.puzzlePicsGroup)
                        {
                            pic.ta.onFinished.Add(new EventDelegate(pic, "TweenAlphaEnd"));
                        }
                    }
                } },
            { @"/PuzzleView/book\d+/catalogPref$", (path, go) => SceneRoot.Add(go, "PuzzleCatalog", path) },
            // The level editor's settings form: its table row model, copied for each row (an icon, a name and an input
            // holding the row's number).
            { "/LevelSettingsView/rowPrefab$", (path, go) =>
                {
                    SceneRoot.Add(SceneRoot.Child(go, "icon", path), "UISprite", path + "/icon");
                    SceneRoot.Add(SceneRoot.Child(go, "label", path), "UILabel", path + "/label");
                    SceneRoot.Add(SceneRoot.Child(go, "input", path), "UIInput", path + "/input");
                } },
        };

        private static TorreDor.BuffItemStateController[] BuffItems(GameObject root, string path, int count)
        {
            return Array.ConvertAll(SceneRoot.Children(root, path, "buffItem", count),
                item => (TorreDor.BuffItemStateController)SceneRoot.Add(item, "TorreDor.BuffItemStateController", path + "/" + item.name));
        }

        private static TorreDor.ShareAwardView[] Slots(GameObject root, string path, string name)
        {
            return Array.ConvertAll(SceneRoot.Children(root, path, name, 3),
                slot => (TorreDor.ShareAwardView)SceneRoot.Add(slot, "TorreDor.ShareAwardView", path + "/" + slot.name));
        }

        // count item sprites in a group of their own (a reward group is shown and hidden as a whole).
        private static UISprite[] Items(GameObject root, string path, string name, int count)
        {
            var group = SceneRoot.Child(root, name, path);
            return Array.ConvertAll(SceneRoot.Children(group, path + "/" + name, "item", count),
                item => (UISprite)SceneRoot.Add(item, "UISprite", path + "/" + name + "/" + item.name));
        }

        public static string RepoRoot()
        {
            var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "TorreDor.csproj")))
            {
                dir = dir.Parent;
            }
            return dir == null ? Directory.GetCurrentDirectory() : dir.FullName;
        }

        // Points the engine at the shipped data and at the save folder, and builds scenes as Unity would load them.
        public static void Setup(string saveFolder)
        {
            Resources.root = Path.Combine(RepoRoot(), "Resources");
            Application.persistentDataPath = saveFolder;
            Application.dataPath = saveFolder;
            Engine.sceneLoader = BuildScene;
            UnityEngine.Networking.UnityWebRequest.client = new System.Net.Http.HttpClient(new LocalContent(Path.Combine(RepoRoot(), "host", "content")));
            Resources.placeholderMade = Views.PlaceholderMade;
        }

        public static void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
        }

        public static void BuildScene(string name)
        {
            SceneRoot[] roots;
            if (!scenes.TryGetValue(name, out roots))
            {
                Debug.LogError("HOST : no scene named " + name);
                return;
            }
            Console.WriteLine("HOST : scene " + name);
            // The behaviour-tree test reads its tree under Application.dataPath (Unity's Assets folder, which holds
            // Resources), not from the save.
            if (name == "TestBehaviourTree")
            {
                Application.dataPath = RepoRoot();
            }
            // The level editor writes its levels into Resources/Configuration under Application.dataPath (here the save).
            if (name == "EditorLoader")
            {
                Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources", "Configuration"));
            }
            foreach (var root in roots)
            {
                root.Build();
            }
        }

        // Runs frames of 1/30 s until the app quits or the count is reached.
        public static void Run(int frames)
        {
            for (var i = 0; i < frames && !Engine.quitRequested; i++)
            {
                Engine.Tick(1f / 30f);
            }
        }
    }

    // With --play the host plays the player's part: once a screen's view has been up for a second it taps, once, the
    // button that leads on: start on the home screen, skip on the opening story, the current level on the map, start
    // on the level's start screen, close on the results screen (printing the level's result first). On the board it
    // drags the swaps (PlayBoard); back on the map after the results screen, the run ends.
    public partial class Player : MonoBehaviour
    {
        private static readonly KeyValuePair<string, Action<Component>>[] taps =
        {
            new KeyValuePair<string, Action<Component>>("TorreDor.IntroView", view => ((TorreDor.IntroView)view).StartGame()),
            new KeyValuePair<string, Action<Component>>("TorreDor.StoryManagerView", view => ((TorreDor.StoryManagerView)view).OnEsc()),
            new KeyValuePair<string, Action<Component>>("TorreDor.WorldMapView_New",
                view => ((TorreDor.WorldMapView_New)view).OnLevelClicked(TorreDor.ModelInstance.Instance.user.maxLevelIndex)),
            new KeyValuePair<string, Action<Component>>("TorreDor.PreStartView", view => ((TorreDor.PreStartView)view).OnStart()),
            // The new-puzzle popup a win may show over the results is closed first.
            new KeyValuePair<string, Action<Component>>("TorreDor.GetNewPuzzleView", view => ((TorreDor.GetNewPuzzleView)view).OnCancel()),
            new KeyValuePair<string, Action<Component>>("TorreDor.VictoryView", view =>
                {
                    PrintResult();
                    ((TorreDor.VictoryView)view).OnClose();
                }),
            // A win that opens a new companion shows it before the map.
            new KeyValuePair<string, Action<Component>>("TorreDor.AvatarUnlockView", view => ((TorreDor.AvatarUnlockView)view).OnCancel()),
        };

        private readonly Dictionary<string, float> shownAt = new Dictionary<string, float>();
        private readonly HashSet<string> tapped = new HashSet<string>();

        private float receivingSince = -1f;
        private float backOnMapAt = -1f;

        private void Update()
        {
            PlayBoard();
            BackOnMap();
            foreach (var tap in taps)
            {
                var view = tapped.Contains(tap.Key) ? null : UnityEngine.Object.FindObjectOfType(SceneRoot.Find(tap.Key)) as Component;
                if (view == null || !view.gameObject.activeInHierarchy)
                {
                    continue;
                }
                // The results wait, from the popup's close on, while the new-puzzle popup is over them.
                var popup = UnityEngine.Object.FindObjectOfType<TorreDor.GetNewPuzzleView>();
                if (view is TorreDor.VictoryView && popup != null && popup.gameObject.activeInHierarchy)
                {
                    shownAt.Remove(tap.Key);
                    continue;
                }
                if (!shownAt.ContainsKey(tap.Key))
                {
                    shownAt[tap.Key] = Time.time;
                }
                else if (Time.time - shownAt[tap.Key] > 1f)
                {
                    tapped.Add(tap.Key);
                    Console.WriteLine("HOST : tap " + view.GetType().Name);
                    tap.Value(view);
                }
            }
        }
    }

    // The "Gems" spawn pool the game screen holds: when the screen is made it gives the pool its prefabs.
    public class GemsPool : MonoBehaviour
    {
        private void Awake()
        {
            var layer = (GameObject)Resources.Load("Prefabs/Game/Gems/BoardItemLayer", typeof(GameObject));
            PathologicalGames.PoolManager.Pools["Gems"].prefabs["BoardItemLayer"] = layer.transform;
        }
    }

    // The player's finger on the board: once the round has taken input for half a second, it plays the swap that
    // matches the most items (as the headless driver chooses it): down on the origin's touch collider, a move onto the
    // target's and up there, fed to FingerGestures as the touch screen would.
    public partial class Player
    {
        private void PlayBoard()
        {
            var contextView = UnityEngine.Object.FindObjectOfType<TorreDor.GameContextView>();
            var board = UnityEngine.Object.FindObjectOfType<TorreDor.BoardView>();
            if (contextView == null || contextView.context == null || board == null || !board.acceptingInput)
            {
                receivingSince = -1f;
                return;
            }
            var game = contextView.context.injectionBinder;
            if (game.GetInstance<TorreDor.IGamePhases>().currentType != TorreDor.PhaseType.ReceivingInput)
            {
                receivingSince = -1f;
                return;
            }
            if (receivingSince < 0f)
            {
                receivingSince = Time.time;
            }
            if (Time.time - receivingSince < 0.5f)
            {
                return;
            }
            receivingSince = -1f;
            var move = Headless.BestMove(game);
            if (move == null)
            {
                Console.WriteLine("HOST : no possible move");
                return;
            }
            GameObject origin = null;
            GameObject target = null;
            foreach (var collider in UnityEngine.Object.FindObjectsOfType<TouchIndex>())
            {
                if (collider.index == move.origin)
                {
                    origin = collider.gameObject;
                }
                else if (collider.index == move.target)
                {
                    target = collider.gameObject;
                }
            }
            if (origin == null || target == null)
            {
                Console.WriteLine("HOST : no touch collider for " + move.origin + " -> " + move.target);
                return;
            }
            var round = game.GetInstance<TorreDor.IRound>();
            Console.WriteLine("HOST : drag " + (round.moves + 1) + ": " + move.origin + " -> " + move.target);
            var from = (Vector2)origin.transform.localPosition * 100f;
            var to = (Vector2)target.transform.localPosition * 100f;
            FingerGestures.FingerDown(0, from, origin);
            FingerGestures.FingerMove(0, to, target);
            FingerGestures.FingerUp(0, to, target);
        }

        // The level's result line, as the results screen shows it, and the stars the save now holds for it.
        private static void PrintResult()
        {
            var app = UnityEngine.Object.FindObjectOfType<TorreDor.AppView>().context.injectionBinder;
            var stats = app.GetInstance<TorreDor.IRoundStats>();
            var index = app.GetInstance<TorreDor.ILevelList>().currentLevelIndex;
            var user = TorreDor.ModelInstance.Instance.user;
            Console.WriteLine("HOST : level " + (index + 1) + " (index " + index + "): " + stats.result.ToString().ToUpper()
                + " after " + stats.moves + " moves, stars " + stats.stars + ", score " + stats.score
                + "; saved stars " + user.GetStars(index) + ", next level index " + user.maxLevelIndex);
        }

        // Once the results screen has been left and the map has been up for three seconds (its star animations), the run ends.
        private void BackOnMap()
        {
            var map = tapped.Contains("TorreDor.VictoryView") ? UnityEngine.Object.FindObjectOfType<TorreDor.WorldMapView_New>() : null;
            if (map == null || !map.gameObject.activeInHierarchy || UnityEngine.Object.FindObjectOfType<TorreDor.VictoryView>() != null
                && UnityEngine.Object.FindObjectOfType<TorreDor.VictoryView>().gameObject.activeInHierarchy)
            {
                backOnMapAt = -1f;
                return;
            }
            if (backOnMapAt < 0f)
            {
                backOnMapAt = Time.time;
            }
            else if (Time.time - backOnMapAt > 3f)
            {
                Console.WriteLine("HOST : back on the map, the run ends");
                Application.Quit();
            }
        }
    }

    // The animation a skeleton plays, once, each time its object is shown (as set on the skeleton in the prefab).
    public class SpineStartAnimation : MonoBehaviour
    {
        public string animationName;

        private void OnEnable()
        {
            GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, animationName, false);
        }
    }

    // The run stays off the network: requests to the game's content server are answered from a local folder (a
    // missing file is a 404), those to the analytics servers by their stand-in (stubs/AnalyticsServer); any other
    // request fails as with no connection.
    public class LocalContent : System.Net.Http.HttpMessageHandler
    {
        private readonly string folder;

        public LocalContent(string folder)
        {
            this.folder = folder;
        }

        protected override System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> SendAsync(System.Net.Http.HttpRequestMessage request, System.Threading.CancellationToken token)
        {
            if (AnalyticsServer.LocalAnalyticsServer.Shared.Serves(request.RequestUri))
            {
                var answer = AnalyticsServer.LocalAnalyticsServer.Shared.Handle(request.RequestUri, request.Content == null ? null : request.Content.ReadAsStringAsync().Result);
                return System.Threading.Tasks.Task.FromResult(new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.OK) { Content = new System.Net.Http.StringContent(answer) });
            }
            var server = TorreDor.ServiceConsts.GetResourceURL().TrimEnd('/') + "/";
            var url = request.RequestUri.ToString();
            if (!url.StartsWith(server, StringComparison.OrdinalIgnoreCase))
            {
                throw new System.Net.Http.HttpRequestException("HOST : offline, no request to " + request.RequestUri.Host);
            }
            var file = Path.Combine(folder, Uri.UnescapeDataString(request.RequestUri.AbsolutePath).TrimStart('/'));
            var found = File.Exists(file);
            Console.WriteLine("HOST : content " + request.RequestUri.AbsolutePath + (found ? "" : " (none)"));
            var response = new System.Net.Http.HttpResponseMessage(found ? System.Net.HttpStatusCode.OK : System.Net.HttpStatusCode.NotFound);
            response.Content = new System.Net.Http.ByteArrayContent(found ? File.ReadAllBytes(file) : new byte[0]);
            return System.Threading.Tasks.Task.FromResult(response);
        }
    }

    public class SceneRoot
    {
        public readonly string name;
        public readonly string tag;
        public readonly string[] components;

        public SceneRoot(string name, string tag, params string[] components)
        {
            this.name = name;
            this.tag = tag;
            this.components = components;
        }

        public static Type Find(string typeName)
        {
            return typeof(Engine).Assembly.GetType(typeName);
        }

        public GameObject Build()
        {
            var go = new GameObject(name);
            if (tag != null)
            {
                go.tag = tag;
            }
            foreach (var typeName in components)
            {
                Add(go, typeName);
            }
            return go;
        }

        // Adds the component of that class to go, its serialized fields filled (below). path is the Resources path of
        // go when go is a prefab, null for a scene object.
        public static Component Add(GameObject go, string typeName, string path = null)
        {
            var type = Find(typeName);
            if (type == null)
            {
                Debug.LogError("HOST : " + typeName + " is not in the build yet");
                return null;
            }
            var component = go.GetComponent(type) ?? go.AddComponent(type);
            Fill(component, go, 0, path);
            return component;
        }

        private static readonly Type[] references =
        {
            typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Alsanor.Strange.Mediators.MediatableView), typeof(TorreDor.WireableView),
        };

        // The scene (or prefab) holds the objects a root's serialized fields point at: each empty field of a component
        // or GameObject type gets a blank child object made for it (no art: nothing is drawn); the components made so
        // are filled the same way, a few levels deep. Arrays, lists and strings are empty rather than null, as Unity
        // saves them.
        private static void Fill(Component component, GameObject root, int depth, string path)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(flags | BindingFlags.DeclaredOnly))
                {
                    var serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsDefined(typeof(HideInInspector), false);
                    if (!serialized || field.IsInitOnly || field.GetValue(component) != null)
                    {
                        continue;
                    }
                    if (field.FieldType == typeof(string))
                    {
                        field.SetValue(component, "");
                    }
                    else if (field.FieldType.IsArray)
                    {
                        field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                    }
                    else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        field.SetValue(component, Activator.CreateInstance(field.FieldType));
                    }
                    else if (field.FieldType == typeof(GameObject))
                    {
                        field.SetValue(component, Child(root, field.Name, path));
                    }
                    // In a prefab, a field of a general view type or of a screen points at a view elsewhere, not at a
                    // part of the prefab.
                    else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract
                        && (path == null || Array.IndexOf(references, field.FieldType) < 0 && !typeof(TorreDor.OrientatedView).IsAssignableFrom(field.FieldType)))
                    {
                        var child = Child(root, field.Name, path);
                        var made = child.GetComponent(field.FieldType) ?? child.AddComponent(field.FieldType);
                        field.SetValue(component, made);
                        if (depth < 3)
                        {
                            Fill(made, child, depth + 1, path == null ? null : path + "/" + field.Name);
                        }
                    }
                }
            }
        }

        // count blank children of a prefab, for an array field (name0, name1, ...).
        public static GameObject[] Children(GameObject root, string path, string name, int count)
        {
            var children = new GameObject[count];
            for (var i = 0; i < count; i++)
            {
                children[i] = Child(root, name + i, path);
            }
            return children;
        }

        // A blank child of root: a scene object, or for a prefab (path set) the placeholder Resources gives for
        // path/name.
        public static GameObject Child(GameObject root, string name, string path = null)
        {
            var child = path == null ? new GameObject(name) : (GameObject)Resources.Load(path + "/" + name, typeof(GameObject));
            child.transform.SetParent(root.transform, false);
            return child;
        }
    }
}
