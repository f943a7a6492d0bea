using UnityEngine;

namespace Casino.Lieng
{
    public class Audios
    {
        /// <summary>
        /// File âm thanh ăn bài
        /// </summary>
        public static string AUDIO_AN_BAI = "anbai";
        /// <summary>
        /// File âm thanh bốc bài
        /// </summary>
        public static string AUDIO_BOC_BAI = "bocbai";
        /// <summary>
        /// File âm thanh chia bài
        /// </summary>
        public static string AUDIO_CHIA_BAI = "chiabai";
        /// <summary>
        /// File âm thanh đặt tiền
        /// </summary>
        public static string AUDIO_DAT_TIEN = "dattien";
        /// <summary>
        /// File âm thanh hạ bài
        /// </summary>
        public static string AUDIO_HA_BAI = "click";
        public static string AUDIO_LOSE = "lose";
        /// <summary>
        /// File âm thanh mở bài
        /// </summary>
        public static string AUDIO_BAO_1 = "mobat";
        /// <summary>
        /// File âm thanh tick tock
        /// </summary>
        public static string AUDIO_TICK_TOCK = "dem_nguoc";
        public static string AUDIO_WINNER = "win";
        /// <summary>
        /// File âm thanh xếp bài
        /// </summary>
        public static string AUDIO_XEP_BAI = "xepbai";
        /// <summary>
        /// File âm thanh xóc đĩa
        /// </summary>
        public static string AUDIO_XOC_DIA = "slot_run";

        public static string AUDIO_VAO_PHONG = "knock";

        public static string AUDIO_ROI_PHONG = "roiphong";

    }
}
