/*
 * Opens the top-up dialog by activating PanelHolder and then growing its first child from zero to
 * full scale over 0.3 s, keeping its current world position.
 */
using UnityEngine;

namespace Casino.Game
{
    /// <summary>
    /// Hộp nạp tiền (tag "NapTienDialog").
    /// </summary>
    public class CasinoNapTien : MonoBehaviour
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
