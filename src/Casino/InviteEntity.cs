/*
 * Fills one invited-user row: loads the avatar sprite by name and formats the cash amount through
 * Commons.GetFriendlyNumber.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Casino
{
    public class InviteEntity: MonoBehaviour
    {
        public Image imgAvatar;
        public Text txtDisplayName;
        public Text txtCash;

        public void Set(string avatar,string displayname ,double cash)
        {
            // The avatar string is appended to the Resources path, so it must match a sprite asset
            // name.
            imgAvatar.sprite = Resources.Load<Sprite>("Sprites/Avatar/" + avatar);
            txtDisplayName.text = displayname;
            txtCash.text = Commons.GetFriendlyNumber(cash);
        }
    }
}
