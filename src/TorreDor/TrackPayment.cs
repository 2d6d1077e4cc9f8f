/*
 * Records a payment step. It stamps the step data with the shared currentReason, then sends a
 * Payment tracking call with user and level data. For the server-validation true and false steps
 * and for product_cancelled, it also pushes a pay entry to the pitaya log. Any other step produces
 * only the main tracking call.
 */
using Pitaya.Services;
using Alsanor.DeviceInfo;
using TorreDor;

namespace TorreDor
{
    public class TrackPayment : TrackBase
    {
        /// <summary>
        /// Static, so one value is shared by every payment event until something assigns it; it
        /// starts empty.
        /// </summary>
        public static string currentReason = "";

        public const string REASON_MAP = "map";
        public const string REASON_LIVES = "lives";
        public const string REASON_COINS = "coins";
        public const string REASON_OUT_OF_MOVE = "out_of_moves";
        public const string REASON_OUT_OF_COIN = "out_of_coins";
        public const string REASON_LUCKY_BONUS = "lucky_bonus";
        public const string REASON_LEVEL_BOOST = "level_boosts";

        /// <summary>
        /// Holds the step, st1, order_id, ec, em, reason and priceJPY values. The pay log maps st1
        /// to product_id and also sends order_id and priceJPY.
        /// </summary>
        public class TrackPaymentData
        {
            public string step { get; set; }
            public string st1 { get; set; }
            public string order_id { get; set; }
            public string ec { get; set; }
            public string em { get; set; }
            public string reason { get; set; }
            public float priceJPY { get; set; }
        }

        [Inject]
        public TrackPaymentData trackPaymentData { get; set; }

        [Inject]
        public IPitayaService pitayaService { get; set; }

        public override void Execute()
        {
            trackPaymentData.reason = currentReason;
            TrackingCall call = new TrackingCall();
            call.id = TrackingCallId.Payment;
            call.trackPaymentData = trackPaymentData;

            FillUserData(call);
            FillLevelData(call);
            trackingService.Track(call);

            #region sumikko埋点
            // Without pitaya user data, or with an empty user_id, sbs_user_id is logged as an
            // empty string.
            var pitayaUserIDData = pitayaService.GetPitayaUserIDData();
            string userid = "";
            if (pitayaUserIDData != null && !string.IsNullOrEmpty(pitayaUserIDData.user_id))
            {
                userid = pitayaUserIDData.user_id;
            }

            // Each of the three outcomes builds the same map and differs only in the result value.
            if (trackPaymentData.step == "product_server_validation_true")
            {
                //订单支付成功
                System.Collections.Generic.Dictionary<string, string> paramData = new System.Collections.Generic.Dictionary<string, string>();
                paramData["type"] = "pay";
                paramData["result"] = "SUCCCESS";
                paramData["product_id"] = trackPaymentData.st1;
                paramData["order_id"] = trackPaymentData.order_id;
                //sbs_user_id
                paramData["sbs_user_id"] = userid;
                // The price goes through float.ToString, so its text follows the current culture's
                // number format.
                paramData["price"] = trackPaymentData.priceJPY.ToString();
                
                pitayaService.pushLog(paramData);
            }else if (trackPaymentData.step == "product_server_validation_false")
            {
                
                System.Collections.Generic.Dictionary<string, string> paramData = new System.Collections.Generic.Dictionary<string, string>();
                paramData["type"] = "pay";
                paramData["result"] = "FAILURE";
                //订单支付失败
                paramData["product_id"] = trackPaymentData.st1;
                paramData["order_id"] = trackPaymentData.order_id;
                paramData["sbs_user_id"] = userid;
                paramData["price"] = trackPaymentData.priceJPY.ToString();
                
                pitayaService.pushLog(paramData);
            } else if (trackPaymentData.step == "product_cancelled")
            {
                //订单 支付取消
                System.Collections.Generic.Dictionary<string, string> paramData = new System.Collections.Generic.Dictionary<string, string>();
                paramData["type"] = "pay";
                paramData["result"] = "CANCELLED";
                paramData["product_id"] = trackPaymentData.st1;
                paramData["order_id"] = trackPaymentData.order_id;
                paramData["sbs_user_id"] = userid;
                paramData["price"] = trackPaymentData.priceJPY.ToString();
                pitayaService.pushLog(paramData);
            }
            #endregion
        }
    }
}
