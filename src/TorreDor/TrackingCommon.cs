/*
 * Shared names for analytics: which tracking call is made, the item and type strings sent with
 * currency transactions, and the funnel step ids during startup loading.
 */
namespace TorreDor {
	/// <summary>
	/// Members have no explicit values, so each equals its position counted from AppInstalls at
	/// zero, and inserting a member shifts every later number.
	/// </summary>
	public enum TrackingCallId {
		AppInstalls,
		AppLogins,
		SessionEnd,
		StartOfRound,
		EndOfRound,
		Funnel,
		PayTransaction,
		Facebook,
		RequestSend,
		RequestResponded,
		HardCurrencyTransaction,
		Gacha,
		Payment,
		Boosts,
		Mission,
		Force_Update,
		Puzzle,
		SOCIAL,
		Change_Lang
	}

	public static class TrackingConstants {
		public const int TRACKING_FUNNEL_LEVEL_MAX = 36;

		public const string CURRENCY_TRANSACTION_ITEM_EXTRA_MOVES = "extra_moves";
		public const string CURRENCY_TRANSACTION_ITEM_LIVES = "lives";
		public const string CURRENCY_TRANSACTION_ITEM_CLIMBER_CONTINUE = "climber_continue";
		/// <summary>
		/// This has the same string as the lives item constant above, so the item and type fields
		/// of a lives transaction carry identical text.
		/// </summary>
		public const string CURRENCY_TRANSACTION_TYPE_LIVES = "lives";
		public const string CURRENCY_TRANSACTION_TYPE_IG_BOOST = "ig_boost";
		public const string CURRENCY_TRANSACTION_TYPE_POST_BOOST = "post_boost";
		public const string CURRENCY_TRANSACTION_TYPE_ENERGY = "energy";
		public const string CURRENCY_TRANSACTION_ITEM_ENERGY = "energy";
		public const string CURRENCY_TRANSACTION_TYPE_COIN = "coin";
		public const string CURRENCY_TRANSACTION_ITEM_COIN = "coin";
	}

	/// <summary>
	/// Numbering starts at 2, so 0 and 1 match no funnel step here.
	/// </summary>
	public enum TrackingFunnelId {
		start_loading = 2,
		start_loading_ui = 3,
		end_loading = 4,
		tap_start_button = 5,
		skip_opening_movie = 6
	}
}
