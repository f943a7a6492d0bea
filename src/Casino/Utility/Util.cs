/*
 * Maps server zone codes to a game's display name and table scene, maps carrier and currency codes
 * to display names, hashes text to an MD5 hex string and deals a random set of distinct card
 * codes. The zone table feeds both LoadTableGame and GetGameName, so one entry there gives a zone
 * both its scene and its name. Each lookup falls back when a code is unknown: names fall back to
 * the input itself, and scenes fall back to the general casino scene.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Casino.Utility
{
    public static class Util
    {
        // zone -> (tên game, màn bàn chơi)
        private static readonly Dictionary<string, string[]> games = new Dictionary<string, string[]>
        {
            { "Casino_TLMN", new[] { "Tiến Lên Miền Nam", GameConfig.SCENE_TLMN_GAME } },
            { "Casino_TLMNSoLo", new[] { "Tiến Lên Solo", GameConfig.SCENE_TLMN_SOLO_GAME } },
            { "Casino_SamLoc", new[] { "Sâm Lốc", GameConfig.SCENE_SAMLOC_GAME } },
            { "Casino_SamLocSoLo", new[] { "Sâm Solo", GameConfig.SCENE_SAMLOC_SOLO_GAME } },
            { "Casino_MauBinh", new[] { "Mậu Binh", GameConfig.SCENE_MAUBINH_GAME } },
            { "Casino_TaLa", new[] { "Tá Lả", GameConfig.SCENE_TALA_GAME } },
            { "Casino_BaCay", new[] { "Ba Cây", GameConfig.SCENE_BACAY_GAME } },
            { "Casino_Chan", new[] { "Chắn", GameConfig.SCENE_CHAN_GAME } },
            { "Casino_Lieng", new[] { "Liêng", GameConfig.SCENE_LIENG_GAME } },
            { "Casino_XiTo", new[] { "Xì Tố", GameConfig.SCENE_XITO_GAME } },
            { "Casino_XocDia", new[] { "Xóc Đĩa", GameConfig.SCENE_XOCDIA_GAME } },
            { "Casino_CoTuong", new[] { "Cờ Tướng", GameConfig.SCENE_COTUONG_GAME } },
            { "Casino_CoUp", new[] { "Cờ Úp", GameConfig.SCENE_COUP_GAME } },
            { "Casino_TaiXiu", new[] { "Tài Xỉu", GameConfig.SCENE_TAIXIU_GAME } }
        };

        /// <summary>
        /// Mở màn bàn chơi của zone.
        /// </summary>
        public static void LoadTableGame(string zone)
        {
            // Unknown zones open the general casino scene, and so do zones that differ only in
            // letter case, since the dictionary compares case-sensitively. The lookup is not
            // guarded against null, unlike GetGameName.
            AutoFade.LoadLevel(games.ContainsKey(zone) ? games[zone][1] : GameConfig.SCENE_CASINO_GAME);
        }

        public static string GetGameName(string zone)
        {
            // The null test comes before ContainsKey because Dictionary.ContainsKey throws on a
            // null key; a null or unknown zone is handed back unchanged.
            return zone != null && games.ContainsKey(zone) ? games[zone][0] : zone;
        }

        public static string GetTenNhaMang(string productType)
        {
            // Matching is exact and case-sensitive, so "vtt" is not matched; unlisted codes, null
            // included, come back as they were.
            switch (productType)
            {
                case "VTT": return "Viettel";
                case "VMS": return "Mobifone";
                case "VNP": return "Vinaphone";
                default: return productType;
            }
        }

        public static string GetCurrencyName(string currencyCode)
        {
            // A "silver" balance is shown to players as "Chip"; any other unlisted code, null
            // included, is returned as given.
            switch (currencyCode)
            {
                case "gold": return "Gold";
                case "silver": return "Chip";
                case "vnd": return "VNĐ";
                default: return currencyCode;
            }
        }

        public static string CalculateMD5Hash(string input)
        {
            // The UTF-8 bytes are hashed, and each of the 16 hash bytes becomes two lowercase hex
            // digits through "x2", giving 32 characters. For example, byte 10 gives "0a".
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        // count lá bài ngẫu nhiên không trùng nhau, mã bài trong [min, max]
        public static List<int> RandomCards(int count, int min, int max)
        {
            List<int> cards = new List<int>();
            // Inserting each value at a random index from 0 to Count builds a shuffled list,
            // because Range's int upper bound is exclusive and Count + 1 therefore allows
            // appending. Example for 1..3: 1 gives [1], 2 may land before or after it, and 3 goes
            // into any of three slots. If max is below min, the list is empty.
            for (int i = min; i <= max; i++)
                cards.Insert(UnityEngine.Random.Range(0, cards.Count + 1), i);
            // A count larger than the range returns every value. For example, count 13 over 1..52
            // gives 13 distinct codes. A negative count makes GetRange throw.
            return cards.GetRange(0, System.Math.Min(count, cards.Count));
        }
    }
}
