/*
 * String keys for the Co Tuong sound effects, held as static fields so callers refer to a sound by
 * field name. Each value is the key itself and takes no part in loading.
 */
using UnityEngine;

namespace Casino.CoTuong
{
    public class Audios
    {
        public static string AUDIO_AN_BAI = "an_bai";
        public static string AUDIO_BOC_BAI = "boc_bai";
        public static string AUDIO_CHIA_BAI = "chia_bai";
        public static string AUDIO_DAT_TIEN = "dat_tien";
        public static string AUDIO_HA_BAI = "ha_bai";
        public static string AUDIO_LOSE = "lose";
        public static string AUDIO_BAO_1 = "mo_bat";
        public static string AUDIO_TICK_TOCK = "tick_tock_loop";
        public static string AUDIO_WINNER = "winer";
        public static string AUDIO_XEP_BAI = "xep_bai";
        public static string AUDIO_XOC_DIA = "xoc_dia";
    }
}
