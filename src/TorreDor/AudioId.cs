/*
 * Enumerates every sound cue the game can request. The cues run from title and background tracks
 * through board matches, special-gem creation and combinations, obstacle removal, companion and
 * boost cues, and result screens, to menu, gacha and map sounds. Each member ties a cue name to a
 * fixed integer, and IAudioService.Play takes one of these values.
 */
using System;
using Random = UnityEngine.Random;
using UnityEngine;

namespace TorreDor {
    public enum AudioId {
        /// <summary>
        /// Default is -1, below every real cue, so it can never equal a playable sound.
        /// </summary>
        Default = -1,
        Title = 0,
        Background = 1,
        Ambient = 2,
        Swap = 3,
        Match = 4,
        Cascade1 = 5,
        Cascade2 = 6,
        Cascade3 = 7,
        Cascade4 = 8,
        Cascade5 = 9,
        
        CreateBullet = 10,
        CreateBomb = 11,
        CreateRainbow = 12,
        MergeSupergems = 13,
        Bullet = 14,
        Bomb = 15,
        Rainbow = 16,
        Bulletstar = 17,
        Bulletbomb = 18,
        Doublebomb = 19,
        Rainbomb = 20,
        Rainbullet = 21,
        DoubleRainbow = 22,
        
        RemoveCage = 23,
        RemoveBackground = 24,
        RemoveFishCan = 25,
        RemoveCheese = 26,
        GrowCheese = 27,
        CollectFish = 28,
        
        CompanionCharged = 29,
        UseCompanion = 30,
        
        ShowGoalBar = 31,
        ShowLevelCompletedBar = 32,
        
        LevelWon = 33,
        LevelLost = 34,

        NeutralButton = 35,
        PositiveButton = 36,
        MenuAppearance = 37,
        LastHurrahSpawn = 38,
        /// <summary>
        /// No member has the value 39: LastHurrahSpawn is 38 and LastHurrah jumps to 40, so the
        /// numbers are not contiguous and casting 39 yields an unnamed value.
        /// </summary>
        LastHurrah = 40,
        Trickling = 41,
        VictoryStar1 = 42,
        VictoryStar2 = 43,
        VictoryStar3 = 44,
        
        IntroScreenLaunchCat = 45,
        BoostSlappyHand = 46,
        BoostKittyRockets = 47,
        BoostSwapItems = 48,
        BossHit1 =  49,
        BossHit2 =  50,
        BossHit3 =  51,
        BossDestroyed = 52,
        
        MailBoxOpen = 53,
        MailRecive = 54,
        MissionOpen = 55,
        MissionAwardGet = 56,

        GachaStart = 57,
        GachaOpen = 58,
        GachaResult = 59,

        AvatarUnlock = 60,
        MiniStageUnclock = 61,
        MinikkoGet = 62,
        LuckyBonus = 63,
        ObstacleClear = 64,
        EnergyFull = 65,
        MoveNextStage = 66,
        MapStarGet = 67,
        StageUnlock = 68,
            
        MapSlide = 69,
        RemoveCloud = 70,
        NeutralButtonReal = 71,
        Congrations = 72,


        GachaGageUp    =    73,
        GachaLevelUp    =    74,
        GachaStar        =    75,
        /// <summary>
        /// From Pity on, values are implicit, each one more than the previous, so Pity is 76 and
        /// RemoveIcan is 85. Inserting a member among these renumbers every member after it.
        /// </summary>
        Pity,   //76

        Fireworks,  //77
        ComboApplause1, //78
        ComboApplause2, //79
        ComboApplause3, //80
        ComboApplause4, //81
        Countdown,      //82,
        ResultApplause, //83,
        Arrow,          //84,

        RemoveIcan,      //85,
        BombRing,        //86,
        Explosion,       //87,
    }
}
