/*
 * Holds three tables of strings with no behaviour: Commands lists command identifiers, Constants
 * lists parameter keys and user variable names, and Audios lists clip paths, most of them under a
 * chan/ prefix. Commands uses const, so its values are embedded in each caller when compiled and
 * changing one means rebuilding those callers. Constants and Audios use static fields instead, so
 * their values are read at run time.
 */
namespace Casino.Chan
{
    /// <summary>
    /// Each constant's text is identical to its own name, for example GAME_STATE holds GAME_STATE,
    /// so renaming a field must leave its value as written, since only the value exists at run
    /// time.
    /// </summary>
    public class Commands
    {
        public const string GAME_STATE = "GAME_STATE";        
        public const string GAME_START = "GAME_START";
		public const string GAME_PLAYING = "GAME_PLAYING";
        public const string GAME_CONTINUE = "GAME_CONTINUE";
		public const string GOP_GA = "GOP_GA";
		public const string CHIA_GA = "CHIA_GA";
		public const string GAME_FINISH = "GAME_FINISH";
		public const string GAME_RESULT = "GAME_RESULT";

        //Thông tin nút chức năng từng người chơi
        public const string COMMON_REQUEST = "COMMON_REQUEST";

        //Thông tin của player
        public const string PLAYER_ENTER_ROOM = "PLAYER_ENTER_ROOM";
        public const string PLAYER_READY = "PLAYER_READY";
        public const string PLAYER_LEAVE = "PLAYER_LEAVE";

        //Các thông tin về Bài
        public const string OPEN_CARD = "OPEN_CARD";
        public const string PLAYER_THROW_CARD = "PLAYER_THROW_CARD";
        public const string PLAYER_EAT_CARD = "PLAYER_EAT_CARD";
        public const string PLAYER_CHO_CHIU = "PLAYER_CHO_CHIU";
        public const string PLAYER_CHIU = "PLAYER_CHIU";
        public const string PLAYER_HUY_CHIU = "PLAYER_HUY_CHIU";
        public const string PLAYER_CHIU_U = "PLAYER_CHIU_U";
        public const string PLAYER_FULL_WIN = "PLAYER_FULL_WIN";
        public const string PLAYER_CHO_U = "PLAYER_CHO_U";
        public const string PLAYER_U = "PLAYER_U";
        public const string PLAYER_BO_U = "PLAYER_BO_U";
        public const string XEP_BAI = "XEP_BAI";
        public const string NEXT_PLAYER = "NEXT_PLAYER";
        public const string PLAYER_ERROR = "PLAYER_ERROR";  
        
        //Kết quả của trận đấu
        public const string PLAYER_EARN_EXP = "PLAYER_EARN_EXP";

        //Thay đổi tiền
        public const string PLAYER_CHANGE_CASH = "PLAYER_CHANGE_CASH";

        //Admin bắt out ra
        public const string FORCE_LEAVE = "FORCE_LEAVE";

        //Nút xem nốc
        public const string XEM_NOC = "XEM_NOC";

        //Quà online, bạn bè
        public const string ONLINE_GIFT_START = "ONLINE_GIFT_START";
        public const string FRIEND_REQUEST_NOTIFY = "FRIEND_REQUEST_NOTIFY";
        public const string USER_RELATIONSHIP_UPDATE = "USER_RELATIONSHIP_UPDATE";
       
    }

    /// <summary>
    /// Field names and key text often differ in form, for example PARS_TURNING_CARD holds turnCard
    /// and PARS_MATCHING_CARD holds matchCard, so read the value rather than infer it from the
    /// name.
    /// </summary>
    public class Constants
    {
        public static string PARS_STATUS = "status";
        public static string PARS_MESSAGE = "message";
        public static string PARS_THIEN_U = "thienU";
        /// <summary>
        /// Keep the casing as written: ErrMsg, UserCash_S, UserID and Sex start with a capital
        /// letter, unlike the camelCase keys around them.
        /// </summary>
        public static string PARS_ERROR_MESSAGE = "ErrMsg";
        public static string PARS_U_TREO_TRANH = "uTreoTranh";
        public static string PARS_PLAYER_ID = "playerID";
        public static string PARS_USER = "user";
        public static string PARS_USER_NAME = "userName";
        public static string PARS_USER_AVATAR = "userAvatar";
        public static string PARS_USER_AVATAR_TYPE = "userAvatarType";
        public static string PARS_GAME_STATE = "gameState";
        public static string PARS_IS_READY = "isReady";
        public static string PARS_IS_LEAVE = "isLeave";
        public static string PARS_CARDS_REMAIN = "cardsRemain";
        public static string PARS_TIME_WAITING = "timeWaiting";
        public static string PARS_TIME_REMAIN = "timeRemain";
        public static string PARS_QUICK_CHAT_LIST = "quickChatList";
        public static string PARS_GAME_CASH = "gameCash";
        public static string PARS_LAST_CMD = "lastCMD";
        public static string PARS_GOP_GA = "gopGa";
        public static string PARS_PLAYER_GOP_GA = "playerGopGa";
        public static string PARS_AN_GA = "anGa";
        public static string PARS_TIEN_GA = "tienGa";
        public static string PARS_PLAYER_STATE = "playerState";
        public static string PARS_USER_CASH = "userCash";
        /// <summary>
        /// PARS_USER_CASH and PARS_USER_CASH_S are different keys, userCash and UserCash_S,
        /// differing in both case and suffix.
        /// </summary>
        public static string PARS_USER_CASH_S = "UserCash_S";
        public static string PARS_USER_ID = "UserID";
        public static string PARS_CASH_AFFECT = "cashAffect";
        public static string PARS_PLAYER_INDEX = "playerIndex";
        public static string PARS_LAST_WINNER = "lastWinner";
        public static string PARS_LAST_WINNER_NAME = "lastWinnerName";
        public static string PARS_CURRENT_PLAYER = "currentPlayer";
        public static string PARS_ERROR_PLAYER = "errorPlayer";
        public static string PARS_PRE_PLAYER = "prePlayer";
        public static string PARS_TOTAL_PLAYER = "totalPlayer";
        public static string PARS_CARD_IN_HAND = "cardInHand";
        public static string PARS_CARD_LEFT = "cardLeft";
        public static string PARS_CARD_LEFT_CHIU = "cardLeftChiu";
        public static string PARS_CARD_RIGHT = "cardRight";
        public static string PARS_TURNING_CARD = "turnCard";
        public static string PARS_MATCHING_CARD = "matchCard";
        public static string PARS_LIST_PLAYER = "listPlayer";
        public static string PARS_GAME_FINISH_TYPE = "gameFinishType";
        public static string PARS_LIST_CUOC_ID = "listCuocId";
        public static string PARS_LIST_CUOC_TITLE = "listCuocTitle";
        public static string PARS_LIST_CUOC_COUNT = "listCuocCount";
        public static string PARS_LIST_CUOC_MAX_COUNT = "listCuocMaxCount";
        public static string PARS_LIST_CUOC_ORDER = "listCuocOrder";
        public static string PARS_LIST_CHAN = "listChan";
        public static string PARS_LIST_CA = "listCa";
        public static string PARS_LIST_U = "listU";
        public static string PARS_LIST_NOC = "listNoc";
        public static string PARS_LEVEL = "level";
        public static string PARS_IS_LEVEL_UP = "isLevelUp";
        public static string PARS_EXP_EARN = "expEarn";
        public static string PARS_DISPLAY_NAME = "displayName";
        public static string PARS_USER_SEX = "Sex";
        /// <summary>
        /// PARS_VIP_ID and PARS_USER_VIP hold the same text, vipID, so either name refers to the
        /// same key.
        /// </summary>
        public static string PARS_VIP_ID = "vipID";
        public static string PARS_USER_VIP = "vipID";
        public static string PARS_USER_STAR = "star";
        /// <summary>
        /// These two audio keys sit with the other parameter keys, while the Audios class holds
        /// clip paths themselves.
        /// </summary>
        public static string PARS_AUDIO = "parsAudio";
        public static string PARS_AUDIO_LIST = "parsAudioList";
        public static string PARS_XEP_PLAYER = "xepPlayer";

        /// <summary>
        /// User variable names, kept apart from the PARS_ parameter keys above.
        /// </summary>
        public static string USER_VAR_HUONG_DAN = "HuongDan";
        public static string USER_VAR_CO_GA = "CoGa";
        public static string USER_VAR_U417 = "U417";
    }

    /// <summary>
    /// Arrays group one or more paths under a single field and single strings hold exactly one;
    /// AUDIO_LOSE and AUDIO_WINNER are the only paths here without the chan/ prefix.
    /// </summary>
    public class Audios
    {
        /// <summary>
        /// Array lengths here range from one entry to nineteen, so any index chosen by a caller
        /// must stay below that array's Length; this one has four.
        /// </summary>
        public static string[] AUDIO_AN_BAI = {"chan/an", "chan/anngon", "chan/anluon", "chan/anchoso"};

        public static string[] AUDIO_BOC_BAI = {"chan/player_boc"};

        public static string[] AUDIO_DUOI = { "chan/duoi", "chan/duoidung", "chan/duoiluon", "chan/duoian", "chan/duoichet"};

        public static string[] AUDIO_DANH_BAI = { "chan/player_danh" };

        public static string AUDIO_CHIA_BAI = "chan/card_shuffle";

        /// <summary>
        /// Same path as the single entry of AUDIO_BOC_BAI, so both fields refer to the same clip.
        /// </summary>
        public static string AUDIO_XEP_BAI = "chan/player_boc";

        public static string AUDIO_LOSE = "lose";

        public static string AUDIO_WINNER = "winer";

        /// <summary>
        /// From here to AUDIO_CUU_SACH the fields follow the CARD_NAME members that Card.LoadCard
        /// assigns, NHI_VAWN through CUU_SACH, with AUDIO_CHI_CHI standing where that enum has
        /// CHI_VAWN.
        /// </summary>
        public static string[] AUDIO_CHI_CHI = { "chan/chichi" };

        public static string[] AUDIO_NHI_VAWN = { "chan/nhivawn" };

        public static string[] AUDIO_NHI_VAJN = { "chan/nhivajn",  "chan/nhidao" };

        /// <summary>
        /// A trailing comma is allowed in a C# array initializer; the array still has two entries.
        /// </summary>
        public static string[] AUDIO_NHI_SACH = { "chan/nhisach", "chan/chonggay", };

        public static string[] AUDIO_TAM_VAWN = { "chan/tamvawn" };

        public static string[] AUDIO_TAM_VAJN = { "chan/tamvajn" };

        public static string[] AUDIO_TAM_SACH = { "chan/tamsach" };

        public static string[] AUDIO_TU_VAWN = { "chan/tuvawn", "chan/tubung" };

        public static string[] AUDIO_TU_VAJN = { "chan/tuvajn", "chan/tuxebo"};

        public static string[] AUDIO_TU_SACH = { "chan/tusach" };

        public static string[] AUDIO_NGU_VAWN = { "chan/nguvawn", "chan/nguvawngoichichi" };

        public static string[] AUDIO_NGU_VAJN = { "chan/nguvajn", "chan/nguchua" };

        public static string[] AUDIO_NGU_SACH = { "chan/ngusach" };

        public static string[] AUDIO_LUC_VAWN = { "chan/lucvawn" };

        public static string[] AUDIO_LUC_VAJN = { "chan/lucvajn", "chan/cuocdat" };

        public static string[] AUDIO_LUC_SACH = { "chan/lucsach" };

        public static string[] AUDIO_THAT_VAWN = { "chan/thatvawn" };

        public static string[] AUDIO_THAT_VAJN = { "chan/thatvajn", "chan/thatvong" };

        public static string[] AUDIO_THAT_SACH = { "chan/thatsach" };

        public static string[] AUDIO_BAT_VAWN = { "chan/batvawn", "chan/batvawncakheo" };

        public static string[] AUDIO_BAT_VAJN = { "chan/batvajn", "chan/batvajncachep" };

        public static string[] AUDIO_BAT_SACH = { "chan/batsach" };

        public static string[] AUDIO_CUU_VAWN = { "chan/cuuvawn" };

        public static string[] AUDIO_CUU_VAJN = { "chan/cuuvajn" };

        public static string[] AUDIO_CUU_SACH = { "chan/cuusach" };

        public static string[] AUDIO_TAY_DO = { "chan/taydo", "chan/bomdo" };

        public static string AUDIO_BO_TOM_OM_LEO = "chan/botomomleo";

        public static string[] AUDIO_AN_GI_DANH_NAY = new string[] { "chan/angidanhnaychangmaymau", "chan/angidanhnay" };

        /// <summary>
        /// Same path as the first entry of AUDIO_AN_GI_DANH_NAY.
        /// </summary>
        public static string AUDIO_BAN_CAI = "chan/angidanhnaychangmaymau";

        public static string AUDIO_NHAI_ROI = "chan/nhairoi";

        public static string[] AUDIO_CHIU = { "chan/chiu", "chan/chiuchiu" };

        public static string[] AUDIO_NHO_XA = { "chan/nhoxa" };

        public static string[] AUDIO_U_ROI = { "chan/dayroi" , "chan/uroi", "chan/uluon" };

        /// <summary>
        /// Nineteen paths, the longest array in this class.
        /// </summary>
        public static string[] AUDIO_XUONG_U = { "chan/xuong", "chan/thong", "chan/chi", "chan/thienu", "chan/diau", "chan/chiuu", "chan/ubon", "chan/bachthuchi", "chan/bachthu","chan/diachiuu", "chan/bachdinh", "chan/tamdo", "chan/thapthanh", "chan/kinhtuchi", "chan/phathien", "chan/hoaroicuaphat", "chan/caloisandinh", "chan/nguongbatca", "chan/nhalauxehoi"};
    }
}
