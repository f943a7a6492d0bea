/*
 * Shared dialog found once in the scene and cached. Every Show overload funnels into Open, which
 * fills the texts, shows or hides the close and cancel buttons, and rebinds their listeners. Each
 * button hides the panel before running its callback. Background colour combines Style and Opacity
 * through ApplyStyle.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Casino.Utility
{
    /// <summary>
    /// ApplyStyle maps MAU_XAM to a gray background and DEFAULT to black.
    /// </summary>
    public enum ModelStyle
    {
        DEFAULT,
        MAU_XAM
    }

    /// <summary>
    /// Hộp thoại thông báo dùng chung: nội dung, tiêu đề, nút đồng ý và nút bỏ qua.
    /// </summary>
    public class ModalPanel : MonoBehaviour
    {
        public GameObject modalPanelObject;
        public Image background;
        public Text txtMessage;
        public Text txtTitle;
        public Button btnOk;
        public Text txtOk;
        public Button btnCancel;
        public Text txtCancel;
        public Button btnClose;
        public bool isCanvasOverlay;
        /// <summary>
        /// Starts fully opaque, and ApplyStyle applies it as the background alpha.
        /// </summary>
        private float opacity = 1f;
        private ModelStyle style;
        private static ModalPanel modalPanel;

        private void Awake()
        {
            // Hidden on load so the dialog appears only when Open runs.
            ClosePanel();
        }

        public static ModalPanel Instance()
        {
            // The lookup reruns while the cache is null, including after the cached panel is
            // destroyed.
            if (modalPanel == null)
                modalPanel = (ModalPanel)FindObjectOfType(typeof(ModalPanel));
            return modalPanel;
        }

        public float Opacity
        {
            // Both setters reapply the full style, so Opacity and Style can be set in either
            // order.
            set { opacity = value; ApplyStyle(); }
        }

        public ModelStyle Style
        {
            set { style = value; ApplyStyle(); }
        }

        private void ApplyStyle()
        {
            // With Style MAU_XAM and Opacity 0.5, the background is gray at half alpha.
            Color color = style == ModelStyle.MAU_XAM ? Color.gray : Color.black;
            color.a = opacity;
            background.color = color;
        }

        public void Show(string message)
        {
            Show(message, string.Empty, false, "OK", null);
        }

        public void Show(string message, string okText)
        {
            Show(message, string.Empty, false, okText, null);
        }

        public void Show(string message, string title, bool showClose, string okText)
        {
            Show(message, title, showClose, okText, null);
        }

        public void Show(string message, string title, bool showClose, string okText, UnityAction okAction)
        {
            Open(message, title, showClose, okText, null, okAction, null);
        }

        public void Show(string message, string title, bool showClose, string okText, string cancelText, UnityAction okAction, UnityAction cancelAction = null)
        {
            Open(message, title, showClose, okText, cancelText, okAction, cancelAction);
        }

        private void Open(string message, string title, bool showClose, string okText, string cancelText, UnityAction okAction, UnityAction cancelAction)
        {
            txtMessage.text = message;
            txtTitle.text = title;
            txtOk.text = okText;
            btnClose.gameObject.SetActive(showClose);
            Bind(btnOk, okAction);
            // Only null hides the cancel button; an empty string still shows it.
            btnCancel.gameObject.SetActive(cancelText != null);
            if (cancelText != null)
            {
                txtCancel.text = cancelText;
                Bind(btnCancel, cancelAction);
            }
            btnClose.onClick.RemoveAllListeners();
            btnClose.onClick.AddListener(ClosePanel);
            modalPanelObject.SetActive(true);
        }

        private void Bind(Button button, UnityAction action)
        {
            // Clearing stops callbacks from earlier Show calls from stacking. ClosePanel is added
            // first so the panel hides before the action runs, which lets the action open a new
            // dialog.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(ClosePanel);
            if (action != null)
                button.onClick.AddListener(action);
        }

        public void ClosePanel()
        {
            modalPanelObject.SetActive(false);
        }

        public void Hide()
        {
            ClosePanel();
        }
    }
}
