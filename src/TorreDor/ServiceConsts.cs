/*
 * Groups the game's configuration values as compile-time constants: IDs, public keys, key-value
 * bucket names, application IDs, tracking hosts, platform channel codes and environment names. A
 * few static fields (CurrentSbsId, cur_app_env, isServerRespond) are mutable shared state that any
 * code can read or overwrite. This code sets no order for assigning them, so readers see their
 * defaults (null, empty string, false) until something writes them.
 */
namespace TorreDor
{
	public static class ServiceConsts {
		//! SBS IDs and public keys
		public const string	SBS_ID_CI						= "YOUR_SBS_ID_CI";
		/// <summary>
		/// Each environment (CI, staging, production) has its own ID here and its own public key
		/// below, so changing one environment means changing both entries together.
		/// </summary>
		public const string	SBS_ID_STAGING					= "YOUR_SBS_ID_STAGING";
		public const string	SBS_ID_PRODUCTION				= "YOUR_SBS_ID_PRODUCTION";
		public const string SBS_PUBLIC_KEY_CI 				= "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAvM914aTpjG27t6UXuSTxrkjplUo8maCklMwQq7/6q6vf9i+OQdd48ozIvXF/hZmBc24V1RigGM49wjmwzZExe/wP1D93auXGKUXvLPMktPKt75b8rO1LRpKwsqfzW7YDea79glvMUtaxTv5y+UEeMecNHnBBW2FDcIqiiuYe57a7Ffoxan8vGM4ohyTJHBVp9GIsrnofUy/bw2L7WLEfJ5WYxVSorn12z+uKSiR/wTxO6dOZKDT41S+X3yx+FuFHMWuhidzRXRUGIfU2/nxezrK+cIOMfeUDjzd3NbWONdGYHj0d1QZp39Up/kXPJrbZYX7l5xJA7RRO7DUZWApJNQIDAQAB";
		public const string SBS_PUBLIC_KEY_STAGING 			= "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAuJF6eSyaltdIM6T9l0TyzkzJzOKPn93h+Xib8K8/hcXuK0U8UzINaydBwiOSKUsFhBL+3sMq+sye6knmhS4T8GXJwUIVDwhKgFrFzW79FBtzqd/L2jDg8am6DCRk9DWzER36l8q2IYpjEu+SeRXydm+jGYBbk2MGLN5s6ayUUFqqlVlc5w/UgloQrQNezkzBc3rPSsbiygpCSWwYpMxI8496+Rl2eeUrLRmOyRv1vEfPX6YMAjnQVtwQe2Fs/QjolNGpHRonb4ycRs+mB7qSBfon1PNosMBrS/nn2kv1v/Px0+d0D8vx5CNgthm4dHVGruXBiMxdeCK+7J9XGjtM7QIDAQAB";
		public const string SBS_PUBLIC_KEY_PRODUCTION 	= "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAp7K4Mi32tQwXRRC/n1PWxPgapQjWrTDzv2h8BkZ2K5hna4qd8GZl8PlBFGocX8wJ24JvoAH2rehdOxm1XpNltMqgTbs4VICnlh+ELnBPaPEX0wuHpWnKIwdhkyF9cVa+nudg/98UQ0ETTceny7+V54fUyukD2OKj9LQt7TbMjMpetO50IPwofugAXzpb6OHrizYQyX1W4ymvrSJIVyIJ84/sA0+/rBmThUZ/z/02iBBgOToZps/XbhnekIKR8Q7lXqTcNSDlTAf2Jcfty+wZSHu6N7Lfx0Ow9ENkmg8d8+tPvP7k2R7xkeEzZz9FLmIjtUeD7GH49orIl3s/UJcE0wIDAQAB";
		public const string GOOGLE_PLAY_STORE_PUBLIC_KEY 	= "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAm55zBbncAMkvaVbikIo3VDU6WRipJYSnoHpf/mrrQVCpeP2L4hPbaK8bQ82qTO+vqD9O+Xyu9xAcE086U6W1u7zjVa6rAitjJlAy5VsCs4dfejD7tGBp33YRQx35Ms83V33CJyMQPEnjlTzR00uQZPjWkeaS+DJjR4KW2KGac4UFZ9mlMqjUVTnZAqopCfCTP+wkHQCLa9/fJAP8XiLnNLJDbOC0Kl6weujhW8X/V7rfwk4JSxKZUsZ1NX04GvBCBizPGxCpuxvsWTBNrBVA033oKquNvyjjZsCZEdso+VPWSE1iVw1O8OG3dPI/+tBuXxjVWlh+c2TcXKjFv//GcwIDAQAB";

		//! KeyValue storage
		public const string SBS_KV_BUCKET_USER_DATA = "userData";
		/// <summary>
		/// Bucket names are passed as plain strings, so renaming one here points reads and writes
		/// at a different bucket.
		/// </summary>
		public const string SBS_KV_BUCKET_COMMAND	= "Command";
		public const string SBS_KV_BUCKET_RECORD	= "Record";

		//! Facebook application ID
		public const string FB_ID_CI					= "YOUR_FACEBOOK_APP_ID_TEST";
		/// <summary>
		/// Staging uses the same value as FB_ID_CI; only production differs.
		/// </summary>
		public const string FB_ID_STAGING				= "YOUR_FACEBOOK_APP_ID_TEST";
		public const string FB_ID_PRODUCTION			= "YOUR_FACEBOOK_APP_ID_PRODUCTION";

		//! Search Ads Tracking URLs
		public const string TRACKING_HOST				= "ska.t.tracking.example/w";
		/// <summary>
		/// Test counterpart of TRACKING_HOST; both omit the URL scheme.
		/// </summary>
		public const string TRACKING_HOST_TEST			= "test.t.tracking.example/w";

		//! SBS ID that is currently used by the game
		public static string	CurrentSbsId;

		// Android/iOS Channel
		public const string	ANDROID_CHANNEL_JP			= "1";
		/// <summary>
		/// Channel codes are strings, not integers, so compare them as text.
		/// </summary>
		public const string	ANDROID_CHANNEL_GLOBAL		= "2";
		public const string	IOS_CHANNEL_DEFAULT			= "3";

		//APP_ENV
		public const string APP_ENV_APL					= "HEX4_APL";
		public const string APP_ENV_PRD					= "HEX4_Production";

		/// <summary>
		/// Starts empty; nothing here sets it to APP_ENV_APL or APP_ENV_PRD.
		/// </summary>
		public static string cur_app_env 				= "";

		/// <summary>
		/// Stays false until other code sets it.
		/// </summary>
		public static bool isServerRespond 	= false;

		/// <summary>
		/// Returns the same URL whatever cur_app_env or CurrentSbsId hold.
		/// </summary>
		public static string GetResourceURL() {
			return "http://res-prd.resources.example";
		}
    }
}
