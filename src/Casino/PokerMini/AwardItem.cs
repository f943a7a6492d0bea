/*
 * Drives one award slot in the UI. SetInfo fills the title, id and icon sprites from textures, or
 * copies them from another slot. IsActive switches between the highlighted active icon and the
 * inactive icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Casino.PokerMini
{
    public class AwardItem : MonoBehaviour
    {
        public string ID;
        public Image imgActive;
        public Image imgIcon;
        public Image imgIcon_InActive;
        public Text txtTitle;

        Texture2D tActive;
        Texture2D tInactive;

        public bool IsActive
        {
            set
            {
                imgActive.gameObject.SetActive(value);
                imgIcon.gameObject.SetActive(value);
                imgIcon_InActive.gameObject.SetActive(!value);
            }
        }

        public void SetInfo(string title, Texture2D active, Texture2D inactive, string id)
        {
            txtTitle.text = title;
            ID = id;

            tActive = active;
            tInactive = inactive;



            // Each sprite spans the whole texture with its pivot at the bottom-left. Both textures
            // must be non-null here, since their width and height are read.
            imgIcon.sprite = Sprite.Create(tActive, new Rect(0, 0, tActive.width, tActive.height), new Vector2(0, 0));
            imgIcon_InActive.sprite = Sprite.Create(tInactive, new Rect(0, 0, tInactive.width, tInactive.height), new Vector2(0, 0));
            // The slot starts out inactive, but imgActive keeps whatever state it had, so set
            // IsActive afterwards to keep all three images in step.
            imgIcon.gameObject.SetActive(false);
            imgIcon_InActive.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only the id, title and sprites are copied; the other slot's stored textures and
        /// visibility are left behind.
        /// </summary>
        public void SetInfo(AwardItem other)
        {
            ID = other.ID;
            txtTitle.text = other.txtTitle.text;
            imgIcon.sprite = other.imgIcon.sprite;
            imgIcon_InActive.sprite = other.imgIcon_InActive.sprite;
        }
    }
}
