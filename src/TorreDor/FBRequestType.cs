/*
 * String identifiers for the kinds of requests players exchange: asking for, sending and thanking
 * for lives, energy, boost speedups and companion precharge, plus invites.
 */
namespace TorreDor
{
	public class FBRequestType
	{
		public const string ASK_FOR_LIFE = "ask_for_life";
		public const string ASK_FOR_ENERGY = "ask_for_energy";
		public const string ASK_FOR_BOOST_SPEEDUP   = "ask_for_boost_speedup";

		public const string ASK_FOR_COMPANION_PRECHARGE = "ask_for_companion_precharge";
		public const string SEND_COMPANION_PRECHARGE = "send_companion_precharge";

		public const string SEND_LIFE = "send_life";
		public const string SEND_ENERGY = "send_energy";
		public const string SEND_BOOST_SPEEDUP   = "send_boost_speedup";

		public const string THANK_FOR_LIFE = "thanks_for_life";
		public const string THANK_FOR_ENERGY = "thanks_for_energy";

		public const string INVITE = "invite";

		/// <summary>
		/// Lists ten request types; INVITE is not included, so code that iterates this array never
		/// sees invites.
		/// </summary>
		public static string[] all = { ASK_FOR_LIFE, ASK_FOR_ENERGY, ASK_FOR_BOOST_SPEEDUP, ASK_FOR_COMPANION_PRECHARGE, SEND_LIFE, SEND_ENERGY, SEND_BOOST_SPEEDUP, SEND_COMPANION_PRECHARGE, THANK_FOR_LIFE, THANK_FOR_ENERGY };
	}
}
