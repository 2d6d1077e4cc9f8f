/*
 * Sends a Gacha tracking call carrying the injected draw data along with the user and level data
 * from TrackBase.
 */
using Alsanor.DeviceInfo;
using TorreDor;

namespace TorreDor
{
    public class TrackGacha : TrackBase
    {
        /// <summary>
        /// Plain data holder the caller fills with gacha type, coin price, item count, item name
        /// and type, progress, theme, source, rarity and ticket count. Nothing here validates or
        /// derives these values.
        /// </summary>
        public class TrackGachaData
        {

            public string gachaType
            {
                get; set;
            }

            public int price // gacha coin price
            {
                get; set;
            }

            public int itemNum // item获得数量
            {
                get; set;
            }

            public string itemName
            {
                get; set;
            }

            public int gatchProgess // 扭蛋进度
            {
                get; set;
            }

            public string themeName // 扭蛋名字
            {
                get; set;
            }

            public int itemType
            {
                get; set;
            }
            public string wSource // 抽中来源
            {
                get; set;
            }

            public int rareStatus //稀有度
            {
                get; set;
            }

            public int gachaTicketNum
            {
                get; set;
            }

        }

        [Inject]
        public TrackGachaData trackGachaData { get; set; }

        public override void Execute()
        {
            TrackingCall call = new TrackingCall();
            call.id = TrackingCallId.Gacha;
            // The data object is attached as given; this command does not change it.
            call.trackGachaData = trackGachaData;

            FillUserData(call);
            FillLevelData(call);

            trackingService.Track(call);
        }
    }
}
