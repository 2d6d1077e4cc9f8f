/*
 * Gathers the lookup keys that screens, buttons, objective labels, boost shop texts, social share
 * messages and identity-conflict prompts pass to the localization layer to fetch translated text.
 * Every member is a string constant with no behaviour, so there is no shared state and no call
 * order to keep. A key only resolves if an entry with exactly the same string exists in the
 * translation data. Values ending in an underscore are not whole entries but stems that name a
 * family of entries. Where a value's spelling differs from its constant name, the value is what
 * must match the data.
 */
namespace TorreDor {
	/// <summary>
	/// Static and made only of const fields, so it is never instantiated. The C# compiler embeds
	/// each const value where it is used, so a changed value reaches other assemblies only after
	/// they are rebuilt.
	/// </summary>
	public static class LocalizationKey 
	{

		/** UIQuit. */
		public const string UI_QUIT_TITLE = "ui_quit_title";

		/** UIQuit text. */
		public const string UI_QUIT_TEXT = "ui_quit_text";

		/** UIPause. */
		public const string UI_PAUSE_TITLE = "ui_pause_title";

		/** UIStart. */
		public const string UI_START_TITLE = "ui_defeat_title";

		/** UIStart. */
		public const string UI_EVENT_TITLE = "summer_event_stage_title";

		/** UIHelp. */
		public const string UI_HELP_TITLE = "ui_help_title";

		/** UIHelp. */
		public const string UI_HELP_CAPTION = "ui_help_caption";
	
		/** UIHelp. */
		public const string UI_HELP_CAPTION_ENERGY = "ui_help_caption_energy";

		/** UILoading. */
		public const string UI_LOADING_TITLE = "ui_loading_title";

		/** UIAddLives. */
		public const string UI_ADDLIVES_TITLE = "ui_addlives_title";

		/** UIAddLives. */
		public const string UI_ADDLIVES_BUYLIVES_TEXT = "ui_addlives_buylives_text";

		/** UIAddLives. */
		public const string UI_ADDLIVES_ASKFRIENDS_TEXT = "ui_addlives_askfriends_text";

		/** UIAddLives. */
		public const string UI_ADDLIVES_NEXT_LIFE_IN_TEXT = "ui_addlives_next_life_in_text";

	
		/** UIAddEnergy. */
		public const string UI_ADDENERGY_TITLE = "ui_addenergy_title";

		/** UIAddEnergy. */
		public const string UI_ADDENERGY_BUYENERGY_TEXT = "ui_addenergy_buyenergy_text";

		/** UIAddEnergy. */
		public const string UI_ADDENERGY_ASKFRIENDS_TEXT = "ui_addenergy_askfriends_text";

		/** UIAddEnergy. */
		public const string UI_ADDENERGY_NEXT_LIFE_IN_TEXT = "ui_addenergy_next_life_in_text";

		/** UIAddEnergy */
		public const string UI_ADDENERGY_ENERGY_FULL = "ui_addenergy_energy_full";
	
		/** UIEnergyAdded */
		public const string UI_ENERGYADDED_TITLE = "ui_energyadded_title";

		/** UIEnergyAdded */
		public const string UI_ENERGYADDED_PURCHASE_SUCCESSFUL_TEXT = "ui_energyadded_purchase_successful_text";
		
		/** UIEnergyAdded */
		public const string UI_ENERGY_PREFIX = "ui_energy_prefix";

		/** UIAddCoin. */
		public const string UI_ADDCOIN_NO_MORE = "ui_addcoin_no_more";
	
		/** UIAddCoin. */
		public const string UI_ADDCOIN_MORE = "ui_anything_more";

		/** UIAddCoin. */
		public const string UI_ADDCURRENCY_CAPTION = "ui_addcurrency_caption";

		/** UIAddCoin. */
		public const string UI_ADDCURRENCY_PAYMENT_DISABLE = "ui_addcurrency_payment_disabled";

		/** UILivesAdded. */
		public const string UI_LIVESADDED_TITLE = "ui_livesadded_title";

		/** UILivesAdded. */
		public const string UI_LIVESADDED_PURCHASE_SUCCESSFUL_TEXT = "ui_livesadded_purchase_successful_text";

		/** UIAppHud. */
		public const string UI_APPHUD_LIVES_FULL = "ui_apphud_lives_full";

		/** UIGameHud. */
		public const string UI_GAMEHUD_MOVES = "ui_gamehud_moves";

		/** UIGameHud. */
		public const string UI_GAMEHUD_OBJECTIVE = "ui_gamehud_objective";

		/** UIExtraMoves. */
		public const string UI_EXTRAMOVES_TITLE = "ui_extramoves_title";

		/** UIExtraMoves. */
		public const string UI_EXTRAMOVES_MOVES = "ui_extramoves_moves";

		/** UIExtraMoves. */
		public const string UI_EXTRAMOVES_TITLE_ALMOST = "ui_extramoves_title_almost";

		/** UIExtraMoves. */
		public const string UI_EXTRAMOVES_TEXT = "ui_extramoves_text";

		/** UIExtraMoves. */
		public const string UI_EXTRAMOVES_TEXT_ALMOST = "ui_extramoves_text_almost";


		/** UIContinue. */
		public const string UI_CLIMBERCONTINUE_TITLE = "ui_climbercontinue_title";

		/** UIContinue. */
		public const string UI_CLIMBERCONTINUE_CAPTION = "ui_climbercontinue_caption";

		/** UIContinue. */
		public const string UI_CLIMBERCONTINUE_CALLTOACTION = "ui_climbercontinue_calltoaction";

		/** UIVictory. */
		public const string UI_VICTORY_TITLE = "ui_victory_title";

		/** UIVictory. */
		public const string UI_VICTORY_BUBBLE = "ui_victory_bubble";

		/** UIVictory. */
		public const string UI_VICTORY_REFILL_BADGE = "ui_victory_refill_badge";

		/** UISurrender. */
		public const string UI_SURRENDER_TITLE = "ui_surrender_title";

		/** UISurrender. */
		public const string UI_SURRENDER_BUBBLE = "ui_surrender_bubble";

		/** UISurrender. */
		public const string UI_SURRENDER_TEXT = "ui_surrender_text";

		/** UIDefeat. */
		public const string UI_DEFEAT_TITLE = "ui_defeat_title";

		/** UIDefeat. */
		public const string UI_DEFEAT_BUBBLE = "ui_defeat_bubble";

		/** UICompanion. */
		public const string UI_COMPANION_ACTIVATE_COLORCHANGER = "ui_companion_activate_colorchanger";

		/** UICompanion. */
		public const string UI_COMPANION_ACTIVATE_COLORCOLLECT = "ui_companion_activate_colorcollect";

		/** UICompanion. */
		public const string UI_COMPANION_ACTIVATE_INSTABOMB = "ui_companion_activate_instabomb";

		/** UICompanion. */
		public const string UI_COMPANION_ACTIVATE_BOMBCLASSIC = "ui_companion_activate_bombclassic";

		/** UICompanion. */
		public const string UI_COMPANION_ACTIVATE_STARDROID = "ui_companion_activate_stardroid";

		/** UICompanion. */
		public const string UI_COMPANION_ACTIVATE_MAGNETO = "ui_companion_activate_magneto";

		/** UICompanion. */
		public const string UI_COMPANION_ACTIVATE_COLUMNBURSTER = "ui_companion_activate_columnburster";

		/** UICompanion. */
		public const string UI_COMPANION_ACTIVATE_ROWBURSTER = "ui_companion_activate_rowburster";

		/** UICompanion. */
		public const string UI_COMPANION_ACTIVATE_SNAKE = "ui_companion_activate_snake";

		/** UICompanion. */
		public const string UI_COMPANION_FULL_CHARGED_GHOST_TEXT = "ui_companion_full_charged_ghost_text";

		/** UICompanion. */
		public const string UI_COMPANION_ACTIVATE_COLOR_LIMITER = "ui_companion_activate_color_limiter";

		/** UICompanion. */
		public const string UI_COMPANION_ACTIVATE_MATCHO = "ui_companion_activate_matcho";

		/** UICompanion. */
		public const string UI_COMPANION_RUNNING_COLOR_LIMITER_SINGULAR = "ui_companion_running_color_limiter_singular";

		/** UICompanion. */
		public const string UI_COMPANION_RUNNING_COLOR_LIMITER_PLURAL = "ui_companion_running_color_limiter_plural";

		/** UICompanion. */
		public const string UI_COMPANION_RUNNING_MATCHO_SINGULAR = "ui_companion_running_matcho_singular";

		/** UICompanion. */
		public const string UI_COMPANION_RUNNING_MATCHO_PLURAL = "ui_companion_running_matcho_plural";

		/** UIWonBanner. */
		public const string UI_WONBANNER_TITLE = "ui_wonbanner_title";
		
		/** UIConnect. */
		public const string UI_CONNECT_TITLE = "ui_connect_title";
		
		/** UIConnect. */
		public const string UI_CONNECT_CAPTION = "ui_connect_caption";

		/** UIConnect. */
		public const string UI_CONNECT_PREFILL = "ui_connect_prefill";

		/** UISettings. */
		public const string UI_SETTINGS_TITLE = "ui_settings_title";

		/** UISettings. */
		public const string UI_SETTINGS_SUBTITLE = "ui_settings_subtitle";

		/** UISettings. */
		public const string UI_SETTINGS_LEFT_OPTION = "ui_settings_left_option";

		/** UISettings. */
		public const string UI_SETTINGS_RIGHT_OPTION = "ui_settings_right_option";

		/** UISettings. */
		public const string UI_SETTINGS_SOUND_OPTION = "ui_settings_sound_option";

		/** UISettings. */
		public const string UI_SETTINGS_MUSIC_OPTION = "ui_settings_music_option";

		/** UISettings. */
		public const string UI_SETTINGS_LIVESFULL_OPTION = "ui_settings_livesfull_option";

		/** UISettings. */
		public const string UI_SETTINGS_REMINDERS_OPTION = "ui_settings_reminders_option";

		/** UIInbox. */
		public const string UI_INBOX_TITLE = "ui_inbox_title";

		/** UIHighScore. */
		public const string UI_HIGHSCORE_TITLE = "ui_highscore_title";

		/** UIHighScore. */
		public const string UI_HIGHSCORE_SENDALL = "ui_highscore_sendall";

		/** UIUpdate. */
		public const string UI_UPDATE_TITLE = "ui_update_title";

		/** UIUpdate. */
		public const string UI_UPDATE_UPDATE = "ui_update_update";

		/** UIUpdate. */
		public const string UI_UPDATE_POSTPONE = "ui_update_postpone";

		/** UIUpdate. */
		public const string UI_UPDATE_CAPTION = "ui_update_caption";

		/** UIPurchase. */
		public const string UI_PURCHASE_IN_PROGRESS_INFO = "ui_purchase_in_progress_info";
		
		/// <summary>
		/// Heading key for a failed purchase. Its body text is a separate entry in the next
		/// constant, so each language needs both strings.
		/// </summary>
		public const string UI_PURCHASE_FAILED_TITLE = "ui_purchase_failed_title";
		/// <summary>
		/// Body text key that goes with the failure heading; the two are looked up independently.
		/// </summary>
		public const string UI_PURCHASE_FAILED_INFO = "ui_purchase_failed_info";
		
		/// <summary>
		/// Heading key for a completed purchase, the counterpart of the failure heading above,
		/// again kept apart from its body text.
		/// </summary>
		public const string UI_PURCHASE_SUCCESSFUL_TITLE = "ui_purchase_successful_title";
		/// <summary>
		/// Body text key that pairs with the success heading above.
		/// </summary>
		public const string UI_PURCHASE_SUCCESSFUL_INFO = "ui_purchase_successful_info";

		/** UIRateUs. */
		public const string UI_RATE_US_TITLE = "ui_rate_us_title";
		/// <summary>
		/// Caption key for the same rate-us prompt whose title is declared just above; the button
		/// that goes with it is BUTTON_RATE_US.
		/// </summary>
		public const string UI_RATE_US_CAPTION = "ui_rate_us_caption";
		
		/** UIWorldMap */
		public const string UI_WORLDMAP_COMING_SOON = "ui_worldmap_coming_soon";
		
		/** UIHelp MFS */
		public const string UI_MFS_TITLE_ = "ui_mfs_title_";
		/// <summary>
		/// Like UI_MFS_TITLE_ above, this value ends in an underscore, so it is a stem shared by
		/// several button entries rather than one complete key.
		/// </summary>
		public const string UI_MFS_BUTTON_ = "ui_mfs_button_";

		// ---------------------------------
		// KEYS FOR INTRO/NEW USER FLOW

		public const string UI_NEWINTRO_LOGIN_INCENTIVE = "ui_newintro_login_incentive";
	
		// ---------------------------------
		// KEYS FOR BUTTONS

		/** Buttons. */
		public const string BUTTON_BUYLIVES = "button_buylives";

		/** Buttons. */
		public const string BUTTON_EXTRAMOVES_BUYMOVES = "button_extramoves_buymoves";

		/** Buttons. */
		public const string BUTTON_EXTRAMOVES_CONTINUE = "button_extramoves_continue";

		/** Buttons. */
		public const string BUTTON_CLIMBERCONTINUE_BUYCONTINUE = "button_climbercontinue_buycontinue";

		/** Buttons. */
		public const string BUTTON_CLIMBERCONTINUE_CONTINUE = "button_climbercontinue_continue";

		/** Buttons. */
		public const string BUTTON_ASKFRIENDS_LIVES = "button_aksfriends_lives";

		/** Buttons. */
		public const string BUTTON_NEWINTRO_PLAY = "button_newintro_play";

		/** Buttons. */
		public const string BUTTON_NEWINTRO_LOGIN = "button_newintro_login";

		/** Buttons. */
		public const string BUTTON_ADDCURRENCY_RETRY = "button_addcurrency_retry";
		
		/** Buttons. */
		public const string BUTTON_OK = "button_ok";

		/** Buttons. */
		public const string BUTTON_CANCEL = "button_cancel";

		/** Buttons. */
		public const string BUTTON_QUIT = "button_quit";

		/** Buttons. */
		public const string BUTTON_RESUME = "button_resume";

		/** Buttons. */
		public const string BUTTON_LOADING = "button_loading";

		/** Buttons. */
		public const string BUTTON_PLAY = "button_play";

		/** Buttons. */
		public const string BUTTON_CONTINUE = "button_continue";

		/** Buttons. */
		public const string BUTTON_NEXT = "button_next";

		/** Buttons. */
		public const string BUTTON_REPLAY = "button_replay";

		/** Buttons. */
		public const string BUTTON_RETRY = "button_retry";

		/** Buttons. */
		public const string BUTTON_ACTIVATE = "button_activate";
		
		/** Buttons. */
		public const string BUTTON_LOGIN = "button_login";

		/** Buttons. */
		public const string BUTTON_LOGOUT = "button_logout";

		/** Buttons. */
		public const string BUTTON_ACCEPT = "button_accept";

		/** Buttons. */
		public const string BUTTON_SELECTALL = "button_selectall";

		/** Buttons. */
		public const string BUTTON_RATE_US = "button_rate_us";
		/// <summary>
		/// Decline button key, the opposite choice to BUTTON_ACCEPT declared earlier in this group.
		/// </summary>
		public const string BUTTON_DECLINE = "button_decline";
		/// <summary>
		/// Send button key, kept in the button group and apart from the Facebook request stems
		/// further down.
		/// </summary>
		public const string BUTTON_SEND = "button_send";

		// ---------------------------------
		// KEYS FOR OBJECTIVE DESCRIPTIONS

		/** Objectives. */
		public const string OBJECTIVE_COLLECT = "objective_collect";

		/** Objectives. */
		public const string OBJECTIVE_COINS = "objective_coins";

		/** Objectives. */
		public const string OBJECTIVE_CLEAR = "objective_clear";
		
		/** Objectives. */
		public const string OBJECTIVE_SCORE = "objective_score";
		
		/** Objectives. */
		public const string OBJECTIVE_LABEL = "objective_label";	

		/** Objective. */
		public const string OBJECTIVE_BOSS = "objective_boss";
		
		// ---------------------------------
		// KEYS FOR COLOR DESCRIPTIONS

		/** Colors. */
		public const string COLOR = "color_";

		// ---------------------------------
		// KEYS FOR COMPANIONS AND POWERUPS

		/** Companion. */
		public const string UI_COMPANION_LABEL = "ui_meowpower";

		/** Companion. */
		public const string UI_COMPANION_TYPE = "ui_meowpower_";

		// ---------------------------------
		// KEYS FOR SCORE AND STAR ALERTS

		/** Star Target Alert. */
		public const string UI_STAR_TARGET = "ui_star_target";

		/** Friend Score Target Alert. */
		public const string UI_FRIEND_SCORE_TARGET = "ui_friend_score_target";

		/** Score Target Alert. */
		public const string UI_SCORE_TARGET = "ui_score_target";

		/** Score. */
		public const string UI_SCORE = "ui_score";

		/** Thousands separator. */
		public const string THOUSANDS_SEPARATOR = "thousands_separator";

		// ---------------------------------
		// OTHERS

		/** Hints. */
		public const string HINT_MATCH_CORRECT_AMOUNT = "hint_match_correct_amount";

		// ---------------------------------
		// KEYS FOR SHOP/BOOSTS

		/** Boosts. */
		public const string UI_BOOST_PURCHASE_TITLE = "ui_boost_purchase_title";

		/** Boosts. */
		public const string UI_BOOST_PURCHASE_TIMER_HOURS_MINUTES_SECONDS = "ui_boost_purchase_timer_hours_minutes_seconds";

		/** Boosts. */
		public const string UI_BOOST_INFO = "boosts_info_";

		/** Boosts. */
		public const string UI_BOOST_NAME = "boosts_name_";
		
		/// <summary>
		/// Alternative to the hours-minutes-seconds timer key above, for a boost purchase that has
		/// no timer.
		/// </summary>
		public const string UI_BOOST_PURCHASE_NO_TIMER = "ui_boost_purchase_no_timer";
		
		/// <summary>
		/// Key for the text that states how many units a boost package holds.
		/// </summary>
		public const string UI_BOOST_PURCHASE_PACKAGE_SIZE = "ui_boost_purchase_package_size";

		/// <summary>
		/// Boost shop title key; the shop keys that follow share the ui_boostshop_ stem in their
		/// values.
		/// </summary>
		public const string UI_BOOSTSHOP_TITLE = "ui_boostshop_title";
		/// <summary>
		/// Key for the inventory label in the boost shop.
		/// </summary>
		public const string UI_BOOSTSHOP_INVENTORY = "ui_boostshop_inventory";
		/// <summary>
		/// Key for the boost shop's ask-for-help label.
		/// </summary>
		public const string UI_BOOSTSHOP_ASK_FOR_HELP = "ui_boostshop_ask_for_help";
		
		/// <summary>
		/// Heading key for the screen that confirms a boost shop purchase; its info and continue
		/// keys follow.
		/// </summary>
		public const string UI_BOOSTSHOP_SUCCESS_TITLE = "ui_boostshop_success_title";
		/// <summary>
		/// Body text key for the boost purchase confirmation.
		/// </summary>
		public const string UI_BOOSTSHOP_SUCCESS_INFO = "ui_boostshop_success_info";
		/// <summary>
		/// Continue button key on the boost purchase confirmation.
		/// </summary>
		public const string UI_BOOSTSHOP_SUCCESS_CONTINUE = "ui_boostshop_success_continue";
		/// <summary>
		/// The value reads ui_boosts_times with a plural boosts, while the constant name uses
		/// BOOST. Lookups use the value, so the translation entry must be spelled as the value.
		/// </summary>
		public const string UI_BOOST_TIMES = "ui_boosts_times";

		/// <summary>
		/// Stem key whose value starts with boosts_ and has no ui_ prefix, matching the
		/// boosts_info_ and boosts_name_ stems above. It ends in an underscore, so it names a
		/// family of description entries.
		/// </summary>
		public const string UI_BOOSTS_DESCRIPTION_ = "boosts_description_";
		/// <summary>
		/// Stem for per-boost buy titles, in the same boosts_ family as the description stem.
		/// </summary>
		public const string UI_BOOSTS_BUY_TITLE_ = "boosts_buy_title_";

		/// <summary>
		/// The value is boost_unlocked_title, singular and without the ui_ prefix, even though the
		/// constant is named UI_BOOSTS_UNLOCKED_TITLE.
		/// </summary>
		public const string UI_BOOSTS_UNLOCKED_TITLE = "boost_unlocked_title";

		/// <summary>
		/// The precharge keys cover the same feature whose status is held in
		/// PrechargeFeatureStatusId.
		/// </summary>
		public const string UI_PRECHARGE_TITLE = "ui_precharge_title";
		/// <summary>
		/// Key for precharge being unavailable, the counterpart of the available key below.
		/// </summary>
		public const string UI_PRECHARGE_NOT_AVAILABLE = "ui_precharge_not_available";
		/// <summary>
		/// The value is ui_prefill_ask_friends, not a ui_precharge_ key, so the available-state
		/// text is the prefill ask-friends entry. A translation edit must target that entry, and
		/// any other screen that names it would share the change.
		/// </summary>
		public const string UI_PRECHARGE_AVAILABLE = "ui_prefill_ask_friends";

		// Facebook localization
		public const string FB_REQUEST_TITLE_ = "fb_request_title_";
		/// <summary>
		/// Stem for request message entries, paired with the request title stem above.
		/// </summary>
		public const string FB_REQUEST_MESSAGE_ = "fb_request_message_";
		/// <summary>
		/// Stem for messages posted when a star result is shared.
		/// </summary>
		public const string FB_SHARE_STAR_MESSAGE_ = "fb_share_star_message_";
		/// <summary>
		/// Stem for messages posted when the player's own page is shared.
		/// </summary>
		public const string FB_SHARE_MYPAGE_MESSAGE_ = "fb_share_mypage_message_";
		/// <summary>
		/// The constant name has no trailing underscore, yet the value fb_share_rank_title_ does,
		/// so it is a stem like the others in this group.
		/// </summary>
		public const string FB_SHARE_RANKUP_TITLE = "fb_share_rank_title_";
		/// <summary>
		/// Also a stem despite its name, because the value ends in an underscore.
		/// </summary>
		public const string FB_SHARE_RANKUP_MESSAGE = "fb_share_rank_message_";
		/// <summary>
		/// Stem whose value uses img rather than the name's IMAGEURL; the entries it names hold
		/// image addresses rather than display text.
		/// </summary>
		public const string FB_SHARE_RANKUP_IMAGEURL = "fb_share_rank_img_";
		/// <summary>
		/// Stem for the confirmation message after a share succeeds.
		/// </summary>
		public const string FB_SHARE_OK_MESSAGE_ = "fb_share_ok_message_";
		/// <summary>
		/// Stem for the message after a share fails, the counterpart of the success stem.
		/// </summary>
		public const string FB_SHARE_FAILED_MESSAGE_ = "fb_share_failed_message_";
	
		// Monitoring screen Wad
		public const string START_TALK_UNRECOM = "start_talk_unrecom";
		/// <summary>
		/// Talk text key for the recommended case, the counterpart of the unrecommended key above.
		/// </summary>
		public const string START_TALK_RECOM = "start_talk_recom";
		/// <summary>
		/// The value is start_swithbutton, which differs from the constant name; the translation
		/// entry must use the value's spelling.
		/// </summary>
		public const string START_SWITCH_BT = "start_swithbutton";
		
		// Victory screen
		public const string VICTORY_TALK_RECOM = "victory_talk_recom";
		/// <summary>
		/// Unrecommended counterpart of the victory talk key above. The victory pair is declared in
		/// the opposite order to the start pair.
		/// </summary>
		public const string VICTORY_TALK_UNRECOM = "victory_talk_unrecom";
		
		// Identity
		public const string UI_IDENTITYCONFLICT_TITLE = "ui_identityconflict_title";
		/// <summary>
		/// Body text key for the identity conflict prompt; IStateProvider reports such conflicts as
		/// IdentityConflictWithContinuation.
		/// </summary>
		public const string UI_IDENTITYCONFLICT_DESCRIPTION = "ui_identityconflict_description";
		/// <summary>
		/// The three choice keys starting here name the ways the conflict can be settled: continue,
		/// switch to the new identity, or switch to the existing one.
		/// </summary>
		public const string UI_IDENTITYCONFLICT_CONTINUE = "ui_identityconflict_continue";
		/// <summary>
		/// Key for choosing the newly signed-in identity.
		/// </summary>
		public const string UI_IDENTITYCONFLICT_SWITCH_TO_NEW = "ui_identityconflict_switch_to_new";
		/// <summary>
		/// Key for choosing the identity that already existed.
		/// </summary>
		public const string UI_IDENTITYCONFLICT_SWITCH_TO_EXISTING = "ui_identityconflict_switch_to_existing";
		
		
		// START UI
		// Bonus State
		public const string UI_BONUS_STATE_TITLE = "bonus_stage_title";
		
	}
}
