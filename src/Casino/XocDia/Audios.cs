/*
 * Holds the sound-clip names for the XocDia game as static strings, so callers use a field rather
 * than the literal name. The fields are not readonly, so any code can reassign them.
 */
namespace Casino.XocDia
{
    public class Audios
    {
        public static string AUDIO_AN_BAI = "anbai";
	    public static string AUDIO_BOC_BAI = "bocbai";
	    public static string AUDIO_CHIA_BAI = "chiabai";
	    public static string AUDIO_DAT_TIEN = "dattien";
	    public static string AUDIO_HA_BAI = "click";
	    public static string AUDIO_LOSE = "lose";
	    public static string AUDIO_MO_BAT = "mobat";
	    public static string AUDIO_TICK_TOCK = "dem_nguoc";
	    public static string AUDIO_WINNER = "win";
	    public static string AUDIO_XEP_BAI = "xepbai";
	    public static string AUDIO_XOC_DIA = "slot_run";
	    public static string AUDIO_VAO_PHONG = "knock";
	    public static string AUDIO_ROI_PHONG = "roiphong";
    }
}
