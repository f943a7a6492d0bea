/*
 * Runs the floating mini-game menu as a lazily created singleton that survives scene loads. The
 * first access to Instance instantiates the canvas prefab and takes the manager from its first
 * child. The static Show, Hide and HideMenu calls and every click handler then act on that one
 * instance's state. A click toggles the menu panel, opens a mini game after hiding the menu, or is
 * swallowed when it ends a drag.
 */
using UnityEngine;

namespace Casino
{
    public class MiniGameManager : MonoBehaviour
    {
        public GameObject MenuDetail;
        public TaiXiuMini.TaiXiuMiniManager taiXiuMini;
        public PokerMini.PokerMiniManager pokerMini;
        public VongQuayMM.VongQuayMayManManager vqmmMini;

        private Coroutine cMenuAnimation;
        private bool isShowMenu;
        private bool isDrag;


        private static MiniGameManager m_Instance;
        private static MiniGameManager Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    Canvas canvas = Instantiate(Resources.Load<Canvas>("Prefaps/MiniGame/GameMiniCanvas"));
                    canvas.name = "GameMiniCanvas";
                    // The manager is read from the canvas's first child, so the prefab must keep
                    // that layout.
                    m_Instance = canvas.transform.GetChild(0).GetComponent<MiniGameManager>();
                    m_Instance.isShowMenu = false;
                    m_Instance.isDrag = false;
                    canvas.sortingLayerName = "Default";
                    // Marking the canvas root rather than the child keeps the whole canvas alive
                    // across scene loads.
                    DontDestroyOnLoad(m_Instance.transform.parent);
                }
                return m_Instance;
            }
        }

        public static void Show()
        {
            Instance.gameObject.SetActive(true);
        }

        public static void Hide()
        {
            // All three mini games are hidden as well, so none stays visible once the menu object
            // is turned off.
            Instance.taiXiuMini.Hide();
            Instance.pokerMini.Hide();
            Instance.vqmmMini.Hide();
            Instance.gameObject.SetActive(false);
        }

        public static void HideMenu()
        {
            if (Instance.isShowMenu)
            {
                Instance._hideMenu();
            }
        }

        public void Menu_OnClick()
        {
            Commons.WriteLog("Menu_OnClick");

            // Starting a drag sets isDrag, so the click that ends the drag only clears the flag
            // and leaves the menu as it was.
            if (Instance.isDrag)
            {
                Instance.isDrag=false;
                return;
            }

            if (Instance.isShowMenu)
            {
                Instance._hideMenu();
            }
            else
            {
                Instance._showMenu();
            }

        }

        public void Menu_OnBeginDrag() {
            Instance.isDrag = true;
        }
        public void Menu_OnDrag() {
            // While dragged, the menu object follows the raw screen mouse position.
            transform.position = Input.mousePosition;
        }

        public void TaiXiu_OnClick()
        {
            Instance._hideMenu();
            Instance.taiXiuMini.Show();
        }


        public void PokerMini_OnClick()
        {
            if (Instance.pokerMini == null)
            {
                // When the inspector reference is empty, the manager is found by tag and kept for
                // later clicks.
                Instance.pokerMini = GameObject.FindGameObjectWithTag("PokerMini").GetComponent<PokerMini.PokerMiniManager>();
            }
            Instance._hideMenu();
            Instance.pokerMini.Show();
        }

        public void VQMM_OnClick()
        {
            if (Instance.vqmmMini == null)
            {
                Instance.vqmmMini = GameObject.FindGameObjectWithTag("VQMM").GetComponent<VongQuayMM.VongQuayMayManManager>();
            }
            Instance._hideMenu();
            Instance.vqmmMini.Show();
        }

        public void Chat_OnClick()
        {
        }


        private void _showMenu()
        {
            // Stopping the running animation first keeps a show and a hide from driving MenuDetail
            // at the same time.
            if (cMenuAnimation != null)
            {
                StopCoroutine(cMenuAnimation);
            }
            isShowMenu = true;
            cMenuAnimation = StartCoroutine(Commons.MoveObjectToLocalPos(MenuDetail.gameObject, MenuDetail.gameObject.transform.localPosition,Vector3.one,0.3f,true,false, 0));
            // Moving MenuDetail to last sibling draws it above its siblings.
            MenuDetail.transform.SetAsLastSibling();
        }

        private void _hideMenu()
        {
            if (cMenuAnimation != null)
            {
                StopCoroutine(cMenuAnimation);
            }
            isShowMenu = false;
            cMenuAnimation = StartCoroutine(Commons.MoveObjectToLocalPos(MenuDetail.gameObject, MenuDetail.gameObject.transform.localPosition, Vector3.zero, 0.3f, true, false, 0));
        }
    }
}
