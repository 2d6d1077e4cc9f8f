/*
 * Holds the fixed values that the rest of the game reads: an opaque colour palette, short letter
 * codes for the cells of each level layout layer, the names of configuration tables and of the
 * layers inside a level, converter codes with their names, mail kinds, level markers and passive
 * skill numbers. Nothing here holds state except the passive skill counter, which the static
 * initializer advances once per field, in the order the fields are declared. A layout code only
 * has meaning together with a layer name from ConfigLayerId, because the same letter stands for
 * different things in the fields, covers and tutorial layers.
 */
using System.Collections.Generic;

namespace TorreDor
{
    /// <summary>
    /// The colours are static readonly rather than const, because UnityEngine.Color is a struct and
    /// C# allows const only for primitive types and strings.
    /// </summary>
    public class Hex4Color
    {
        /// <summary>
        /// Takes 0–255 byte channels and returns them as a Color32, which converts implicitly to
        /// Color by dividing each channel by 255. Alpha defaults to 255, so every palette entry is
        /// fully opaque with alpha 1.0.
        /// </summary>
        private static UnityEngine.Color GetColor(byte r, byte g, byte b, byte a = 255)
        {
            return new UnityEngine.Color32(r, g, b, a);
        }

        /// <summary>
        /// Worked example: 226, 13 and 19 become about 0.886, 0.051 and 0.075, with alpha 1.0.
        /// </summary>
        public static readonly UnityEngine.Color RED = GetColor(226, 13, 19);
        public static readonly UnityEngine.Color GREEN = GetColor(4, 195, 0);
        public static readonly UnityEngine.Color BLUE = GetColor(11, 233, 226);
        public static readonly UnityEngine.Color LIGHT_BLUE = GetColor(0, 129, 226);
        public static readonly UnityEngine.Color PINK = GetColor(255, 65, 244);
        public static readonly UnityEngine.Color YELLOW = GetColor(255, 208, 0);
        public static readonly UnityEngine.Color PURPLE = GetColor(148, 22, 255);
        public static readonly UnityEngine.Color ORANGE = GetColor(239, 117, 0);
        public static readonly UnityEngine.Color WHITE = GetColor(255, 255, 255);
    }

    /// <summary>
    /// Cover codes are case-sensitive single characters, so "p" and "P", or "z" and "Z", name
    /// different covers. "-" means no cover, and it is also the empty code in the fields and
    /// tutorial layers.
    /// </summary>
    public class ConfigCoverType
    {
        public const string CAGED = "#";
        public const string EMPTY = "-";
        public const string MAGNET = "M"; //磁化物
        public const string PORTAL_ENTRANCE = "p";
        /// <summary>
        /// "P" also means PIPE in ConfigFieldType, so the layer being read decides which meaning
        /// applies.
        /// </summary>
        public const string PORTAL_EXIT = "P";
        public const string SPAWN_CLIMBER = "S";
        public const string TAPE = "J";
        public const string NET = "Z";
        public const string NET_FACTORY = "z";
        public const string LOCK = "y";
        public const string CONVERTER = "V";
    }

    /// <summary>
    /// Field codes describe the base cell of the board in the fields layer. "O" and "X" are reused
    /// in ConfigTutorialType with other meanings.
    /// </summary>
    public class ConfigFieldType
    {
        public const string NORMAL = "O";
        public const string EMPTY = "-";
        public const string BACKGROUND = "X";
        public const string SPAWNER = "A";
        public const string CREATOR = "C";
        /// <summary>
        /// This is the only code here with two characters, so a layout reader cannot assume that
        /// every cell token is one character long.
        /// </summary>
        public const string SPAWN_CREATOR = "CC";
        public const string EXIT = "E";
        public const string ENTER = "N";
        public const string MAGNET_BACKGROUND = "m"; //磁化格
        public const string SWITCHER = "H";//开关
        public const string PIPE = "P";//管道
        public const string TREASURE_ENTER = "Q";
    }

    /**
     * config file ids
     */
    public class ConfigId
    {
        /// <summary>
        /// Each value is the name of a configuration table. Because these are const, the strings
        /// are compiled into every caller, so changing a value means rebuilding any code that uses
        /// it.
        /// </summary>
        public const string GENERAL = "general";
        public const string SETTINGS = "settings";
        public const string LEVELS = "levels";
        public const string WORLDS = "worlds";
        public const string UI = "ui";
        public const string EDITOR = "editor";
        public const string PRICING = "pricing";
        public const string TUTORIALS = "tutorials";
        public const string BOOSTS = "boosts";
        public const string CONTENT = "content";
        public const string LEVEL_NAME = "levelName";
        public const string POST_GAME_PACKAGES = "postGamePackages";
        public const string POST_GAME_PACKAGES_DISCOUNT = "postGamePackagesDiscount";
        public const string GAME = "game";
        public const string PRICE = "price";
        public const string MOVES = "moves";
        /// <summary>
        /// The stored string is "level_lock", not "level_unlock", so lookups use that exact text.
        /// </summary>
        public const string LEVEL_UNLOCK = "level_lock";
        public const string UNLOCK_CONFIG = "unlock_config";
        public const string MISSION_CONFIG = "missions_config";
        public const string PUZZLE_MISSION = "puzzle_mission";
        public const string LOGIN_ACTIVITY_CONFIG = "login_activity_config";
        public const string AVATAR_ITEM = "avatar_item";
        public const string BUFF = "buff_config";
        public const string CHARACTER = "characterinfo";
        public const string MINICHARACTER = "minicharinfo";
        public const string SKILL = "skillconfig";
        public const string ANIMATION = "animation";
        public const string GACHA = "gachaconfig";
        public const string EVENTGACHA = "eventgachaconfig";
        public const string THEME_LEVEL = "themeconfig";
        public const string CUSTOM_LEVEL = "levels_custom";
        public const string EVENTCUSTOM_LEVEL = "eventlevels_custom";
        public const string SPECIALCUSTOM_LEVEL = "speciallevels_custom";
        public const string DICE_BUFF = "lucky_bonus";//色子超级奖
        public const string BONUS_BUFF = "super_bonus";//幸运加倍
        public const string ACTIVITY = "activity_config";
        public const string MP_BG = "mp_bg";
        public const string MP_ItemWeight = "mp_item";
        public const string MP_Postion_Forbidden = "mp_forbid";
        public const string MP_RecipeWeight = "mp_recipe";
        public const string MP_AvatarWeight = "mp_avatar";
        public const string REWARD = "reward_config";
        public const string LOCAL_MAIL = "local_mail";
        /// <summary>
        /// These three table names are language codes, which points to per-language text tables.
        /// </summary>
        public const string EN = "en";
        public const string JP = "jp";
        public const string ZH_HANT = "zh_hant";
        public const string EVENT_SHOP = "event_shop";
        public const string LUCKY_BAG = "luckybag";
        /// <summary>
        /// The numbered level tables follow the pattern prefix_N. A name built at run time, such as
        /// "event_level_" plus a number, only resolves for the numbers listed here.
        /// </summary>
        public const string NORMAL_LEVEL_1 = "normal_level_1";
        public const string NORMAL_LEVEL_2 = "normal_level_2";
        public const string NORMAL_LEVEL_3 = "normal_level_3";
        public const string NORMAL_LEVEL_4 = "normal_level_4";
        public const string NORMAL_LEVEL_5 = "normal_level_5";
        public const string NORMAL_LEVEL_6 = "normal_level_6";
        public const string NORMAL_LEVEL_7 = "normal_level_7";
        public const string NORMAL_LEVEL_8 = "normal_level_8";
        public const string MINI_LEVEL_1 = "mini_level_1";
        public const string MINI_LEVEL_2 = "mini_level_2";
        public const string EVENT_LEVEL_1 = "event_level_1";
        public const string EVENT_LEVEL_2 = "event_level_2";
        public const string EVENT_LEVEL_3 = "event_level_3";
        public const string EVENT_LEVEL_4 = "event_level_4";
        public const string EVENT_LEVEL_5 = "event_level_5";
        public const string EVENT_LEVEL_6 = "event_level_6";
        public const string EVENT_LEVEL_7 = "event_level_7";
        public const string EVENT_LEVEL_8 = "event_level_8";
        public const string EVENT_LEVEL_9 = "event_level_9";
        public const string EVENT_LEVEL_10 = "event_level_10";
        public const string EVENT_LEVEL_11 = "event_level_11";
        public const string EVENT_LEVEL_12 = "event_level_12";
        public const string EVENT_LEVEL_13 = "event_level_13";
        public const string EVENT_LEVEL_14 = "event_level_14";
        public const string EVENT_LEVEL_15 = "event_level_15";
        public const string EVENT_LEVEL_ONLINE = "event_level_online";
        public const string EVENT_LEVEL_ONLINE_BACKUP = "event_level_online_backup";
        public const string TEST_LEVEL_2 = "test_level_2";
        public const string TEST_LEVEL_3 = "test_level_3";
        public const string TEST_LEVEL_4 = "test_level_4";
        public const string TEST_LEVEL_5 = "test_level_5";
        public const string TEST_LEVEL_6 = "test_level_6";
        public const string TEST_LEVEL_7 = "test_level_7";
        public const string TEST_LEVEL_8 = "test_level_8";
        public const string TEST_LEVEL_9 = "test_level_9";
        public const string CUSTOM_TEST_LEVEL = "testlevels_custom";

        public const string CORNER_ANIMATION = "corner_anim"; //轮廓闪烁动效

        public const string AD_CONFIG = "adconfig";

        public const string TREASURE = "treasure";

        public const string	TREASURE_BOX = "treasure_box";

        public const string TREASURE_SPAWN = "treasurespawn";

        public const string	INFINITE_ITEM = "infinite_config";

        public const string	DIAMOND_PACKAGES_SHOP = "diamondbag_config";

        /// <summary>
        /// The value is mixed case, unlike most names here, and string matching is case-sensitive,
        /// so it must be written exactly like this.
        /// </summary>
        public const string ACTIVITY_CALLBACK = "OldReBack";

        public const string MAIN_LINE_REWARD = "mainlinereward_config";

        public const string CONTINOUS_LOGIN_BONUS_CONFIG = "continous_login_bonus_config"; //连续登陆天数奖励

        public const string OFFICIAL_RANKING_LIST = "rankinglist";//排行奖励

        public const string LONG_CHALLENGE_CONFIG = "longchallenge";

        public const string PAYCHECK_ACTIVITY_CONFIG = "paycheck_activity_config";

        public const string NEW_ACTIVITY_REWARD = "activity_reward";

        public const string SEND_AVATAR_LEVEL = "love_config";

        public const string APP_LINK_LIST = "jumping_config";//跳转

        public const string SERIAL_VECTORY_PICI = "serialvec_pici"; //连续胜利活动 Serial_Victory

        public const string SERIAL_VECTORY_REWARD = "serialvecreward_config";

        public const string SERIAL_VECTORY_BOX = "serialvecbox_config";

        public const string TOTAL_COLLECT = "limitcollect";//锁链收集

        public const string EVENT_TIME = "event_time";

        public const string SUPERREVIVE = "resurrection_config";
        public const string KEEPONLINE = "keeponline_config";

    }

    /// <summary>
    /// Key names read from the configuration data itself rather than table names.
    /// </summary>
    public class ConfigKeys
    {
        public const string CONFIG_VERSION = "configVersion";
        public const string FORCE_UPDATE = "forceUpdate";
    }

    /// <summary>
    /// Names of the layers inside one level layout. The fields, covers and tutorial layers are read
    /// with ConfigFieldType, ConfigCoverType and ConfigTutorialType in turn.
    /// </summary>
    public class ConfigLayerId
    {
        public const string FIELDS = "fields";
        public const string ITEMS = "items";
        public const string COVERS = "covers";
        public const string TUTORIAL = "tutorial";
        public const string COLORS = "colors";
        public const string HITPOINTS = "hitpoints";
        public const string TYPES = "types";
        public const string OPTIONS = "options";

    }
    /// <summary>
    /// Tutorial layer marks reuse "O", "X" and "-", which mean other things in the fields layer.
    /// </summary>
    public class ConfigTutorialType
    {
        public const string COVER = "O";
        public const string BLOCKER = "X";
        public const string EMPTY = "-";
    }

    /// <summary>
    /// Converter codes are static readonly rather than const, so they cannot be used as case labels
    /// in a switch statement. Callers have to compare them with if or equality checks.
    /// </summary>
    public class ConverterTypeId
    {
        public static readonly string Bullet = "a";
        public static readonly string Bomb = "b";
        public static readonly string Rainbow = "c";
        public static readonly string Ranbomb = "d";
        public static readonly string Ice = "e";
        public static readonly string Gem = "f";
        public static readonly string Cannon = "g";
        public static readonly string Question = "h";
        public static readonly string RandomIce = "i";

        /// <summary>
        /// Maps each converter code to a lowercase name. The keys are written as literals rather
        /// than taken from the fields above, so a new code has to be added in both places.
        /// RandomIce's code "i" maps to the same name "ice" as Ice's "e", so the name alone does
        /// not tell them apart.
        /// </summary>
        public static readonly Dictionary<string, string> ConvterMap = new Dictionary<string, string>() {
            {"a","bullet"},{"b","bomb"},{"c","rainbow"},
            {"d","ranbomb"},{"e","ice"},{"f","gem"},
            {"g","cannon"},{"h","question"},{"i","ice"},
        };
    }


    public class MailType
    {
        public const string MAIL_SEND_HEART = "heart";
        public const string MAIL_RECEIVE_HEART = "heart";
        public const string MAIL_ASK_HEART = "ask_heart";
        public const string MAIL_REWARD = "reward";
        public const string MAIL_FRIEND_ADD = "friend";
    }

    /// <summary>
    /// Numeric level markers, static readonly like the converter codes, so they cannot be used as
    /// switch case labels either. The values are not consecutive (1, 2, 10, 11), so they cannot be
    /// treated as a dense index.
    /// </summary>
    public static class MarkLevelConstants
    {
        public static readonly int None = 1;
        public static readonly int Ican = 2;
        public static readonly int Stone = 10;
        public static readonly int Question = 11;
    }

    /// <summary>
    /// 被动技能类型
    /// </summary>
    public static class PassiveSkillID
    {
        /// <summary>
        /// Declared first so that it is already 0 when the fields below run their initializers.
        /// Static field initializers run in the order they are written.
        /// </summary>
        public static int count = 0;
        /// <summary>
        /// Each count++ returns the current value and then increments it, so None is 0, ADD_MOVES
        /// is 1, and so on. Inserting, removing or reordering a line shifts the number of every
        /// field after it, which breaks any stored or configured skill id.
        /// </summary>
        public static readonly int None = count++;
        public static readonly int ADD_MOVES = count++;
        public static readonly int ADD_TIME = count++;
        public static readonly int INIT_1_Line_BOMB = count++;
        public static readonly int INIT_3_LINE_BOMB = count++;
        public static readonly int INIT_CYCLE_BOMB = count++;
        public static readonly int INIT_RAINBOW_BOMB = count++;
        public static readonly int INIT_CROSS_BOMB = count++;
        public static readonly int INIT_BIG_CYCLE_BOMB = count++;
        public static readonly int INIT_DOUBLE_RAINBOW_BOMB = count++;
        public static readonly int ADD_SCORE = count++;
        public static readonly int ADD_BOSS_HURT = count++;
        public static readonly int SPEED_UP_SKILL_CHARGE = count++;
        /// <summary>
        /// This is the last field and gets 13, leaving count at 14 after initialization. That
        /// equals the number of ids, including None.
        /// </summary>
        public static readonly int INIT_SKILL_CHARGE = count++;
    }



}
