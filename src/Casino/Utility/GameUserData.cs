/*
 * Process-wide session and settings store, held only in static fields, so values last as long as
 * the app runs. Host and port start from Config, currency starts as "gold" and login type as
 * "login". Settings flags start off except isNewPlayer, and the other classes here read these
 * getters: Commons checks sound and vibrate, SettingDialog reflects them, UserFriends reads the
 * user ID, server ID, host and port. Server texts arrive together through SetServerTexts and read
 * back as empty strings until then.
 */
using System;
using System.Collections.Generic;

namespace Casino.Utility
{
    /// <summary>
    /// Dữ liệu phiên chơi và cài đặt của người dùng (giữ trong bộ nhớ).
    /// </summary>
    public static class GameUserData
    {
        private static string userName, password, userToken, userID, userAvatar, gameServerId, enterGame, lastJoinZone, loginType = "login", socialID, socialName;
        /// <summary>
        /// Seeded from Config's static fields when this type initializes. Later changes to Config
        /// do not reach these copies.
        /// </summary>
        private static string sfsHost = Config.SFS_DEFAULT_HOST;
        private static int sfsPort = Config.SFS_DEFAULT_TCP_PORT;
        private static string selectedCurrency = "gold";
        /// <summary>
        /// music, sound and vibrate start false, so Commons sound and vibration helpers stay silent
        /// until SetSound or SetVibrate is called.
        /// </summary>
        private static bool isNewMember, loadNotification, isAutoLogin, isRememberUsername, isNewPlayer = true, music, sound, vibrate;
        private static double bonusLoginCoin;
        /// <summary>
        /// Both dates default to DateTime.MinValue until set.
        /// </summary>
        private static DateTime registerDate, hideNewDate;
        private static readonly HashSet<int> readNews = new HashSet<int>();

        public static void SetUserName(string value) { userName = value; }
        public static string GetUserName() { return userName; }
        public static void SetPassword(string value) { password = value; }
        public static string GetPassword() { return password; }
        public static void SetUserToken(string value) { userToken = value; }
        public static string GetUserToken() { return userToken; }
        public static void SetUserID(string value) { userID = value; }
        public static string GetUserID() { return userID; }
        public static void SetUserAvatar(string value) { userAvatar = value; }
        public static string GetUserAvatar() { return userAvatar; }
        public static void SetGameServerId(string value) { gameServerId = value; }
        public static string GetGameServerId() { return gameServerId; }
        public static void SetSfsHost(string value) { sfsHost = value; }
        public static string GetSfsHost() { return sfsHost; }
        public static void SetSfsPort(int value) { sfsPort = value; }
        public static int GetSfsPort() { return sfsPort; }
        public static void SetSelectedCurrency(string value) { selectedCurrency = value; }
        public static string GetSelectedCurrency() { return selectedCurrency; }
        public static void SetLastJoinZone(string value) { lastJoinZone = value; }
        public static string GetLastJoinZone() { return lastJoinZone; }
        public static void SetEnterGame(string value) { enterGame = value; }
        public static string GetEnterGame() { return enterGame; }
        public static void SetLoginType(string value) { loginType = value; }
        public static string GetLoginType() { return loginType; }
        public static string GetSocialID() { return socialID; }
        public static string GetSocialName() { return socialName; }
        /// <summary>
        /// Any value other than exactly "login" (case-sensitive) counts as a social login.
        /// </summary>
        public static bool IsLoginSocial() { return loginType != "login"; }

        public static void SetIsNewMember(bool value) { isNewMember = value; }
        public static bool IsNewMember() { return isNewMember; }
        public static void SetLoadNotification(bool value) { loadNotification = value; }
        public static bool IsLoadNotification() { return loadNotification; }
        public static void SetIsAutoLogin(bool value) { isAutoLogin = value; }
        public static bool IsAutoLogin() { return isAutoLogin; }
        public static void SetIsRememberUsername(bool value) { isRememberUsername = value; }
        /// <summary>
        /// Stores local time, not UTC.
        /// </summary>
        public static void SetRegisterDate() { registerDate = DateTime.Now; }

        public static void HideNewToday() { hideNewDate = DateTime.Today; }
        /// <summary>
        /// Today is midnight of the current local date, so this holds only on the day HideNewToday
        /// ran. The MinValue default never matches.
        /// </summary>
        public static bool IsHideNewToday() { return hideNewDate == DateTime.Today; }
        /// <summary>
        /// HashSet ignores repeated ids, so marking twice has no further effect.
        /// </summary>
        public static void SetReadNew(int newsId) { readNews.Add(newsId); }
        public static bool IsReadNew(int newsId) { return readNews.Contains(newsId); }

        public static void SetBonusLoginCoin(double value) { bonusLoginCoin = value; }
        public static double GetBonusLoginCoin() { return bonusLoginCoin; }
        /// <summary>
        /// Zero or negative amounts count as no bonus.
        /// </summary>
        public static bool HasBonusLoginCoin() { return bonusLoginCoin > 0; }

        public static bool IsNewPlayer() { return isNewPlayer; }
        /// <summary>
        /// One-way: nothing in this class sets isNewPlayer back to true.
        /// </summary>
        public static void UpdateNewPlayer() { isNewPlayer = false; }
        public static bool IsMusicOn() { return music; }
        /// <summary>
        /// Each of these setters switches its flag on, and once on, a flag stays on for the rest of
        /// the process.
        /// </summary>
        public static void SetMusic() { music = true; }
        public static bool IsSoundOn() { return sound; }
        public static void SetSound() { sound = true; }
        public static bool IsVibrateOn() { return vibrate; }
        public static void SetVibrate() { vibrate = true; }

        // Gửi kèm khi đăng nhập: các game server tạm khóa, link chia sẻ.
        private static readonly HashSet<string> inactiveGames = new HashSet<string>();
        /// <summary>
        /// Replaces the whole set rather than adding to it. Null clears it, and duplicate zones
        /// collapse to one entry.
        /// </summary>
        public static void SetInactiveGames(string[] zones) { inactiveGames.Clear(); inactiveGames.UnionWith(zones ?? new string[0]); }
        public static bool IsGameInactive(string zone) { return inactiveGames.Contains(zone); }
        private static string fbShareLink = string.Empty;
        /// <summary>
        /// Null is stored as empty, so GetFBShareLink never returns null.
        /// </summary>
        public static void SetFBShareLink(string value) { fbShareLink = value ?? string.Empty; }
        public static string GetFBShareLink() { return fbShareLink; }

        // Các giá trị do server cấu hình; chưa có nơi nào gán nên giữ mặc định.
        public static bool IsAppInfo() { return true; }
        public static bool IsBlockInvite() { return false; }

        // Các chữ server gửi kèm khi đăng nhập: dòng chữ chạy, tin nhắn kích hoạt tài khoản, hướng dẫn; "[user-id]" do nơi dùng thay.
        private static string notificationScreenGameList = string.Empty, smsActiveAccountNumber = string.Empty, smsActiveAccountContentVT = string.Empty,
            smsActiveAccountContent = string.Empty, activeAccountGuide = string.Empty, notVerifyAccountMobile = string.Empty;
        /// <summary>
        /// Overwrites all six texts on every call. Any key that yields null becomes empty, so the
        /// getters below never return null.
        /// </summary>
        public static void SetServerTexts(Sfs2X.Entities.Data.ISFSObject data)
        {
            notificationScreenGameList = data.GetUtfString("notificationScreenGameList") ?? string.Empty;
            smsActiveAccountNumber = data.GetUtfString("smsActiveAccountNumber") ?? string.Empty;
            smsActiveAccountContentVT = data.GetUtfString("smsActiveAccountContentVT") ?? string.Empty;
            smsActiveAccountContent = data.GetUtfString("smsActiveAccountContent") ?? string.Empty;
            activeAccountGuide = data.GetUtfString("activeAccountGuide") ?? string.Empty;
            notVerifyAccountMobile = data.GetUtfString("notVerifyAccountMobile") ?? string.Empty;
        }
        /// <summary>
        /// These return empty strings until SetServerTexts has run.
        /// </summary>
        public static string GetNotificationScreenGameList() { return notificationScreenGameList; }
        public static string GetSmsActiveAccountNumber() { return smsActiveAccountNumber; }
        public static string GetSmsActiveAccountContentVT() { return smsActiveAccountContentVT; }
        public static string GetSmsActiveAccountContent() { return smsActiveAccountContent; }
        public static string GetActiveAccountGuide() { return activeAccountGuide; }
        public static string GetNotVerifyAccountMobile() { return notVerifyAccountMobile; }
    }
}
