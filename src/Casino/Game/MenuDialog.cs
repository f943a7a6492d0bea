/*
 * The game-list menu is reached through the static Instance, which searches the scene with
 * FindObjectOfType and caches the result. Show activates the panel and grows its first child from
 * zero to full scale over 0.3 s.
 */
using UnityEngine;

namespace Casino.Game
{
    /// <summary>
    /// Menu của màn danh sách game.
    /// </summary>
    public class MenuDialog : MonoBehaviour
    {
        public GameObject panel;
        private static MenuDialog menuDialog;

        public static MenuDialog Instance()
        {
            if (menuDialog == null)
                menuDialog = (MenuDialog)FindObjectOfType(typeof(MenuDialog));
            return menuDialog;
        }

        public void Show()
        {
            panel.SetActive(true);
            panel.transform.GetChild(0).localScale = Vector3.zero;
            StartCoroutine(Commons.MoveObjectToPos(panel.transform.GetChild(0).gameObject, panel.transform.GetChild(0).position, Vector3.one, 0.3f));
        }
    }
}
