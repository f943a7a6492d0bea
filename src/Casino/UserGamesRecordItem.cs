/*
 * Shows one row of a user's per-game record, with text fields for plays, wins and level and an
 * icon chosen from the zone name.
 */
using Casino;
using UnityEngine;
using UnityEngine.UI;

namespace Casino
{
    public class UserGamesRecordItem : MonoBehaviour
    {
        public Image GameIcon;
        public Text GameName;
        public Text TotalPlays;
        public Text TotalWins;
        public Text Level;

        /// <summary>
        /// The zone name is matched exactly and case-sensitively against a fixed list. A name that
        /// is not in the list leaves the current sprite unchanged. For example, "Casino_TLMN" loads
        /// icon_tienlen and "Casino_TLMNSoLo" loads icon_tienlen_solo.
        /// </summary>
        public void SetIcon(string ZoneName)
        {
            // Each branch loads its sprite from Resources/Sprites/IconGames when it is matched, so
            // a missing asset yields a null sprite.
            if (ZoneName == "Casino_BaCay")
            {
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_bacay");
            }
            else if (ZoneName == "Casino_Chan")
            {
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_chan");
            }
            else if (ZoneName == "Casino_CoTuong")
            {
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_cotuong");
            }
            else if (ZoneName == "Casino_CoUp")
            {
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_coup");
            }
            else if (ZoneName == "Casino_Lieng")
            {
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_lieng");
            }
            else if (ZoneName == "Casino_MauBinh")
            {
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_maubinh");
            }
            else if (ZoneName == "Casino_SamLoc")
            {
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_sam");
            }
            else if (ZoneName == "Casino_SamLocSoLo")
            {
                // The SoLo zones are checked as separate names and get their own icons, distinct
                // from the non-SoLo variants.
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_sam_solo");
            }
            else if (ZoneName == "Casino_TaLa")
            {
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_tala");
            }
            else if (ZoneName == "Casino_TLMN")
            {
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_tienlen");
            }
            else if (ZoneName == "Casino_TLMNSoLo")
            {
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_tienlen_solo");
            }
            else if (ZoneName == "Casino_XiTo")
            {
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_xito");
            }
            else if (ZoneName == "Casino_XocDia")
            {
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_xocdia");
            }
            else if (ZoneName == "Casino_PokerMini")
            {
                // The last branch; nothing is set for names that reach past it.
                GameIcon.sprite = Resources.Load<Sprite>(@"Sprites/IconGames/icon_pokermini");
            }
        }
    }
}
