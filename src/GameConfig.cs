/*
 * Holds the casino client's global settings as static fields on one MonoBehaviour class:
 * screen-transition timing, SmartFox connection settings, auto-action timers, currency keys and
 * rates, server command names, request and response parameter keys, Unity scene names, Vietnamese
 * user messages and leaderboard keys. Nothing here reads or writes these values, and no method is
 * declared, so other code reads them by class name with no instance or call order needed. Fields
 * declared const are fixed at compile time and copied into each place that uses them, while static
 * fields can be reassigned at runtime and every reader then sees the new value.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Util;

/*
 * =====================================
 * Chua cac config global cho game CASINO
 * =====================================
 */
public class GameConfig : MonoBehaviour
{
    //===================== THONG SO MAN HINH =====================================
    public static float LOAD_LEVEL_TIME_IN = 0; //Giây
    /// <summary>
    /// Like the fade-in value above, this is in seconds; both default to 0.
    /// </summary>
    public static float LOAD_LEVEL_TIME_OUT = 0; //Giây
    /// <summary>
    /// Color.gray is Unity's preset colour with red, green and blue at 0.5 and full alpha.
    /// </summary>
    public static Color LOAD_LEVEL_COLOR = Color.gray;

    //===================== SMARTFOX SERVER ==========================
    public static UseWebSocket USE_WEBSOCKET = UseWebSocket.WSS;
    /// <summary>
    /// The identifiers here and the websocket mode above are plain static fields, so code elsewhere
    /// may overwrite them at startup and these are only starting values.
    /// </summary>
    public static string PARTNER_ID = "syvelio";
    /// <summary>
    /// An int field rather than a const, so changing it does not require recompiling code that
    /// reads it.
    /// </summary>
    public static int CLIENT_VERSION = 4;
    public static string ROOM_PARTNER_ID = "05U0BA1X";

    //================ TIME AUTO =====================
    public static int TIME_AUTO_READY = 10; //Second
    /// <summary>
    /// The three auto timers are whole seconds: 10 for auto-ready, 3 for clearing the desk and 60
    /// for auto-quit.
    /// </summary>
    public static int TIME_AUTO_CLEAR_DESK = 3; //Second
    public static int TIME_AUTO_QUIT = 60; //Second

    //============================ CURRENCY ==========================
    public const string CURRENCY_CODE_GOLD = "gold"; //Key
    /// <summary>
    /// Currency codes are lowercase keys, while the names below are display text; being const, the
    /// codes can serve as switch case labels.
    /// </summary>
    public const string CURRENCY_CODE_SILVER = "silver"; //Key
    public const string CURRENCY_CODE_VND = "vnd"; //Key
    public const string CURRENCY_CODE_USD = "usd"; //Key
    public const string CURRENCY_NAME_GOLD = "Gold"; //Vang
    /// <summary>
    /// The silver currency's display name is "Chip", not "Silver", so text shown to users should
    /// come from this field rather than from capitalizing the code.
    /// </summary>
    public const string CURRENCY_NAME_SILVER = "Chip"; //Map
    /// <summary>
    /// Default rate of 100, so 3 units of the source currency equal 300 silver; it is static, not
    /// const, so a value received at runtime can replace it.
    /// </summary>
    public static int KIMCUONG_TO_SILVER = 100; //Chi so quy doi (mặc định)
    /// <summary>
    /// A percentage, not a fraction: a value of 2 on an amount of 1000 gives 20, and the default 0
    /// gives no fee.
    /// </summary>
    public static double TRANS_FEE = 0; //(%) Phi chuyen tien, rut tien

    /// <summary>
    /// Starts as true and, being static, can be switched off at runtime.
    /// </summary>
    public static bool IS_SHOW_DEBUG_LOG = true;

    // ALL SMARTFOX SERVER COMMAND ==========================================
    public static string SFS_CMD_GET_GAME_TYPE_DATA = "GET_GAME_TYPES";
    /// <summary>
    /// The string value identifies the command, not the field name; only the const commands can be
    /// used as switch case labels, while the static ones can be reassigned.
    /// </summary>
    public static string SFS_CMD_GET_ROOM_TYPE_DATA = "GET_ROOM_TYPES";
    public static string SFS_CMD_CREATE_TABLE_PREPARE = "CREATE_TABLE_PREPARE";
    public static string SFS_CMD_CREATE_TABLE = "CREATE_TABLE";
    public const string SFS_CMD_GET_USER_INFO= "GET_USER_INFO";
    public const string SFS_CMD_KICK_USER = "KICK_USER";
    public const string SFS_CMD_GET_USER_CASH = "GET_USER_CASH";
    public const string SFS_CMD_GET_CONFIG = "GET_CONFIG";
    /// <summary>
    /// The field name lacks the final R, but its value spells AVATAR.
    /// </summary>
    public const string SFS_CMD_CHANGE_USER_AVATA= "CHANGE_USER_AVATAR";

    public static string SFS_CMD_GUI_GOP_Y = "GUI_GOP_Y";
    public const string SFS_CMD_USER_JOIN_ROOM = "USER_JOIN_ROOM";
    public static string SFS_CMD_USER_JOIN_ROOM_LOBBY = "USER_JOIN_ROOM_LOBBY";
    public const string SFS_CMD_NAP_TIEN_THE_CAO = "NAP_TIEN_THE_CAO";
    public const string SFS_CMD_COIN_EXCHANGE = "COIN_EXCHANGE";
    /// <summary>
    /// The value is NAP_INAPP_PURCHASE, without the TIEN part of the field name.
    /// </summary>
    public const string SFS_CMD_NAP_TIEN_INAPP_PURCHASE = "NAP_INAPP_PURCHASE";
    public const string SFS_CMD_GET_TY_GIA_QUY_DOI = "GET_TY_GIA_QUY_DOI";
    public const string SFS_CMD_GET_THONG_BAO= "GET_THONG_BAO";
    public const string SFS_CMD_AWARD_ITEMS = "AWARD_ITEMS";
    public const string SFS_CMD_GET_EMAIL_LIST = "GET_EMAIL_LIST";
    public const string SFS_CMD_GET_COUNT_EMAIL_UNREAD = "GET_COUNT_EMAIL_UNREAD";
    public const string SFS_CMD_POST_EMAIL_REPLY = "POST_EMAIL_REPLY";
    public const string SFS_CMD_POST_EMAIL_DELETE = "POST_EMAIL_DELETE";
    public const string SFS_CMD_POST_EMAIL_READ = "POST_EMAIL_READ";
    public const string SFS_CMD_POST_EMAIL_DELETE_ALL = "POST_EMAIL_DELETE_ALL";
    public const string SFS_CMD_POST_EMAIL_READ_ALL = "POST_EMAIL_READ_ALL";
    public const string SFS_CMD_GET_SU_KIEN = "GET_SU_KIEN";
    /// <summary>
    /// The value has an extra SU_ that the field name lacks, so a search for the field name's text
    /// will not find this command string.
    /// </summary>
    public const string SFS_CMD_GET_HOP_THU_DEN = "GET_SU_HOP_THU_DEN";
    public const string SFS_CMD_GET_GIAO_DICH = "GET_GIAO_DICH";
    public const string SFS_CMD_UPDATE_USER_INFO = "UPDATE_USER_INFO";
    public const string SFS_CMD_TRADE_CASH = "TRADE_CASH";
    public const string SFS_CMD_CHANGE_PASS = "CHANGE_PASS";
    public const string SFS_CMD_CREATE_TRADE_PASS = "CREATE_TRADE_PASS";
    public const string SFS_CMD_CHANGE_TRADE_PASS = "CHANGE_TRADE_PASS";
    public const string SFS_CMD_CREATE_USER = "CREATE_USER";
    public const string SFS_CMD_CASINO_NOTIFICATION = "CASINO_NOTIFICATION";
    public const string SFS_CMD_PLAYER_CHANGE_CASH = "PLAYER_CHANGE_CASH";
    /// <summary>
    /// Unlike its neighbours this constant has no SFS_CMD_ prefix, though its value is a command
    /// name in the same style.
    /// </summary>
    public const string GET_USER_GAMES_RECORD = "GET_USER_GAMES_RECORD";
    public const string SFS_CMD_PLAYER_CHANGE_STATE = "PLAYER_CHANGE_STATE";
    public const string SFS_CMD_FRIEND_REQUEST_NOTIFY = "FRIEND_REQUEST_NOTIFY";
    public const string SFS_CMD_USER_RELATIONSHIP_UPDATE = "USER_RELATIONSHIP_UPDATE";
    public const string SFS_CMD_FRIEND_REQUEST_INVITE_GAME = "FRIEND_REQUEST_INVITE_GAME";
    public const string SFS_CMD_USER_SUBSCRIBE_GROUP_ID = "USER_SUBSCRIBE_GROUP_ID";
    public const string SFS_CMD_ROOM_TAIXIU_CONFIG = "ROOM_TAIXIU_CONFIG";
    public const string SFS_CMD_CASINO_MESSAGE = "CASINO_MESSAGE";
    public const string SFS_CMD_GET_PROMOTION = "GET_PROMOTION";
    public const string SFS_CMD_DOI_THUONG_THE_CAO = "DOI_THUONG_THE_CAO";
    public const string SFS_CMD_LICH_SU_NAP_TIEN = "LICH_SU_NAP_TIEN";
    public const string SFS_CMD_NHIEM_VU = "NHIEM_VU";
    public static string SFS_CMD_NHAN_TIEN_QUA_TANG = "NHAN_TIEN_QUA_TANG";
    /// <summary>
    /// The field is DAI_LY, but the value is DAILY, with no underscore.
    /// </summary>
    public const string SFS_CMD_DAI_LY = "DAILY";
    public static string SFS_CMD_GET_LEADER_BOARD = "GET_LEADER_BOARD";
    public static string SFS_CMD_CHECK_JOIN_TAI_XIU = "CHECK_JOIN_TAI_XIU";
    public const string SFS_CMD_ZONE_INIT_CHAT = "ZONE_INIT_CHAT";

    //// <input params / output params> //=============================
    public static string SFS_PARAM_GAME_LIST_GAME_TYPE_ID = "gameTypeID";
    /// <summary>
    /// Parameter keys are case-sensitive strings: the field names can be renamed freely, but
    /// changing a value's spelling or case stops it matching data that uses the old key.
    /// </summary>
    public static string SFS_PARAM_GAME_LIST_GAME_TYPE_NAME = "gameTypeName";
    public static string SFS_PARAM_GAME_LIST_GAME_SERVER_ID = "gameServerId";
    public static string SFS_PARAM_GAME_LIST_GAME_TYPE_HOST = "gameHost";
    public static string SFS_PARAM_GAME_LIST_GAME_TYPE_PORT = "gamePort";
    public static string SFS_PARAM_GAME_LIST_GAME_TYPE_ICON = "gameTypeIcon";

    // <input params / output params>
    public static string SFS_PARAM_TABLE_LIST_ROOM_TYPE_ID = "roomTypeID";
    public static string SFS_PARAM_TABLE_LIST_ROOM_TYPE_NAME = "roomTypeName";
    public static string SFS_PARAM_TABLE_LIST_ROOM_TYPE_CURRENCY = "roomTypeCurrency";
    public static string SFS_PARAM_TABLE_LIST_ROOM_MONEY_CASH = "roomMoneyCash";
    public static string SFS_PARAM_TABLE_LIST_ROOM_NAME = "roomName";
    public static string SFS_PARAM_TABLE_LIST_ROOM_MAX_USER = "roomMaxUser";
    public static string SFS_PARAM_TABLE_LIST_ROOM_EXT_NAME = "roomParaExtName";
    public static string SFS_PARAM_TABLE_LIST_ROOM_EXT_KEY = "roomParaExtKey";

    public static string SFS_PARAM_LIST_LOAI_THE = "arrLoaiThe";
    public static string SFS_PARAM_LIST_TY_GIA = "arrTyGia";
    public static string SFS_PARAM_LIST_MENH_GIA_THE = "arrMenhGiaThe";
    public static string SFS_PARAM_LIST_DON_VI_TIEN = "arrDonViTien";
    public static string SFS_PARAM_LIST_DON_VI_TIEN_GAME = "arrDonViTienGame";

    public static string SFS_PARAM_LIST_CONFIG_KEY = "arrConfigKey";
    public static string SFS_PARAM_LIST_CONFIG_VALUE = "arrConfigValue";

    //Napthe OnPeer
    public static string SFS_PARAM_LIST_CODE_VT = "arrMaCodeVT";
    public static string SFS_PARAM_LIST_CODE_VI = "arrMaCodeVI";
    public static string SFS_PARAM_LIST_CODE_MO = "arrMaCodeMO";
    //end

    //Promotion
    public static string SFS_PARAM_PROMOTION_CODE = "promotionCode";
    public static string SFS_PARAM_PROMOTION_COUNT = "promotionCount";

    //os thuong Card
    public static string SFS_PARAM_LIST_ITEM_ID = "arrItemId";

    //Tin tuc
    public static string SFS_PARAM_LIST_NEW_ID = "arrNewsId";
    public static string SFS_PARAM_LIST_NEW_TITLE = "arrNewsTitle";
    public static string SFS_PARAM_LIST_NEW_DES = "arrNewsDes";
    public static string SFS_PARAM_LIST_NEW_DATE = "arrNewsDate";
    /// <summary>
    /// newsType and newsPriority lack the arr prefix that the other news keys carry.
    /// </summary>
    public static string SFS_PARAM_NEW_TYPE = "newsType";
    public static string SFS_PARAM_NEW_PRIORITY = "newsPriority";
    public static string SFS_PARAM_LIST_NEW_URL = "arrNewsUrl";

    //Email
    public static string SFS_PARAM_EMAIL_CREATED_TIME = "arrCreatedTime";
    /// <summary>
    /// Every email key starts with arr, and the sender and recipient each have a name key and a
    /// separate ID key.
    /// </summary>
    public static string SFS_PARAM_EMAIL_FROM_USER = "arrFromUserName";
    public static string SFS_PARAM_EMAIL_FROM_USER_ID = "arrFromUserID";
    public static string SFS_PARAM_EMAIL_TO_USER = "arrToUserName";
    public static string SFS_PARAM_EMAIL_TO_USER_ID = "arrToUserID";
    public static string SFS_PARAM_EMAIL_TITLE = "arrTitle";
    public static string SFS_PARAM_EMAIL_CONTENT = "arrContent";
    public static string SFS_PARAM_EMAIL_RELATE_ID = "arrEmailRelateID";
    public static string SFS_PARAM_EMAIL_ID = "arrEmailID";
    public static string SFS_PARAM_EMAIL_STATUS = "arrEmailStatus";

    //GiaoDich
    public static string PARAM_GIAODICH_PAGE = "giaodichPage";
    /// <summary>
    /// giaodichPage is the only key in this group without the trans prefix.
    /// </summary>
    public static string PARAM_GIAODICH_TYPE = "transType";
    public static string PARAM_GIAODICH_DATE = "transDate";
    public static string PARAM_GIAODICH_CASH = "transCash";
    public static string PARAM_GIAODICH_CC = "transCC";
    public static string PARAM_GIAODICH_REASON = "transReason";
    public static string PARAM_GIAODICH_USER_ID = "transUserID";
    public static string PARAM_GIAODICH_GAME = "transGame";
    public static string PARAM_GIAODICH_LIST = "transList";

    /// <summary>
    /// The award keys carry no arr prefix, unlike the item ID key above.
    /// </summary>
    public static string SFS_PARAM_AWARD_PRICE = "awardPrice";
    public static string SFS_PARAM_AWARD_PICTURE = "awardPicture";
    public static string SFS_PARAM_AWARD_CODE = "awardCommodityCode";

    /// <summary>
    /// If passed to Unity's scene loading by name, each value must equal the scene's name exactly,
    /// spaces included, as in "XocDia Game".
    /// </summary>
    public static string SCENE_CASINO_GAME = "Games";
    public static string SCENE_CASINO_LOBBY = "RoomLobby";
    public static string SCENE_CASINO_NAPTIEN = "NapTien";
    public static string SCENE_CASINO_TINDUNG = "TinDung";
    public static string SCENE_CASINO_THONGBAO = "ThongBao";
    public static string SCENE_CASINO_DOITHUONG = "DoiThuong";
    public static string SCENE_CASINO_HOPTHU = "HopThu";
    public static string SCENE_CASINO_LUATCHOI = "LuatChoi";
    public static string SCENE_CASINO_THONGTIN = "ThongTin";
    public static string SCENE_CASINO_XEPHANG = "XepHang";
    public static string SCENE_REGISTER = "Register";
    public static string SCENE_LOGIN = "Login";
    public static string SCENE_XOCDIA_GAME = "XocDia Game";
    public static string SCENE_TALA_GAME = "TaLa Game";
    public static string SCENE_BACAY_GAME = "BaCay Game";
    public static string SCENE_CHAN_GAME = "Chan Game";
    public static string SCENE_SAMLOC_GAME = "SamLoc Game";
    /// <summary>
    /// The solo variants add Solo to the base name before the space, as in "SamLocSolo Game" beside
    /// "SamLoc Game".
    /// </summary>
    public static string SCENE_SAMLOC_SOLO_GAME = "SamLocSolo Game";
    public static string SCENE_TLMN_GAME = "TLMN Game";
    public static string SCENE_TLMN_SOLO_GAME = "TLMNSolo Game";
    public static string SCENE_MAUBINH_GAME = "MauBinh Game";
    public static string SCENE_LIENG_GAME = "Lieng Game";
    public static string SCENE_XITO_GAME = "XiTo Game";
    public static string SCENE_POKER_GAME = "Poker Game";
    public static string SCENE_TAIXIU_GAME = "TaiXiu Game";
    public static string SCENE_COTUONG_GAME = "CoTuong Game";
    public static string SCENE_COUP_GAME = "CoUp Game";
    /// <summary>
    /// This name breaks the "Name Game" pattern of the scenes above.
    /// </summary>
    public static string SCENE_TAIXIU_ADMIN = "AdminTaiXiu";

    //--------------------------------------------------------------------
    ////Notification
    public static string Login_WrongPasswordOrUserName = "Tên đăng nhập hoặc mật khẩu không đúng!";
    /// <summary>
    /// User messages are fixed Vietnamese text; the password message states a six-character
    /// minimum.
    /// </summary>
    public static string Register_UserNameNotEmpty = "Hãy nhập tên đăng nhập!";
    public static string Register_PasswordInvalid = "Mật khẩu ít nhất 6 kí tự!";
    public static string Register_PasswordConfirmNotCorrect = "Xác nhận mật khẩu chưa đúng!";
    public static string GameList_ExitGameAlert = "Bạn muốn thoát tài khoản phải không?";
    public static string TableList_TableFull = "Bàn đầy, bạn hãy chọn bàn khác!";

    //leader board
    public static string SFS_RETURN_PARAM_LEADER_BOARD_TYPE = "leaderboardType";
    /// <summary>
    /// Unlike the SFS_PARAM keys, these fields are named RETURN_PARAM, and each value begins with
    /// leaderboard in camel case.
    /// </summary>
    public static string SFS_RETURN_PARAM_LEADER_BOARD_GAME = "leaderboardGame";
    public static string SFS_RETURN_PARAM_LEADER_BOARD_USERNAME = "leaderboardUserName";
    public static string SFS_RETURN_PARAM_LEADER_BOARD_VIP_NAME = "leaderboardVipName";
    public static string SFS_RETURN_PARAM_LEADER_BOARD_LEVEL = "leaderboardLevel";
    public static string SFS_RETURN_PARAM_LEADER_BOARD_AVATAR= "leaderboardAvatar";
    public static string SFS_RETURN_PARAM_LEADER_BOARD_AMT= "leaderboardAmt";
    public static string SFS_RETURN_PARAM_LEADER_BOARD_ITEMS= "leaderboardItems";
    public static string SFS_RETURN_PARAM_LEADER_BOARD_STAR = "leaderboardStar";
    public static string SFS_RETURN_PARAM_LEADER_BOARD_TOTAL_GAME= "leaderboardTotalGame";
    public static string SFS_RETURN_PARAM_LEADER_BOARD_WIN_GAME = "leaderboardWinGame";

    /// <summary>
    /// delaySeconds is the only key here whose name states its unit.
    /// </summary>
    public static string SFS_RETURN_PARAM_DELAY_SECONDS = "delaySeconds";
}
