/*
 * Opens the quest dialog: PanelHolder is activated first, then its first child is set to zero
 * scale and animated back to full scale over 0.3 s in place.
 */
using UnityEngine;

namespace Casino.Game
{
    /// <summary>
    /// Hộp nhiệm vụ nhận Siling miễn phí (tag "NhiemVuDialog").
    /// </summary>
    public class CasinoNhiemVu : MonoBehaviour
    {
        public GameObject PanelHolder;
        public bool isCanvasOverlay;

        public void Show()
        {
            PanelHolder.SetActive(true);
            GameObject _panelContent = PanelHolder.transform.GetChild(0).gameObject;
            _panelContent.transform.localScale = Vector3.zero;
            StartCoroutine(Commons.MoveObjectToPos(_panelContent, _panelContent.transform.position, Vector3.one, 0.3f));
        }
    }
}
