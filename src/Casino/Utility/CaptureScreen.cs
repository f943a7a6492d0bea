using System.Collections;
using System.IO;
using UnityEngine;

namespace Casino.Utility
{
    /// <summary>
    /// Chụp màn hình (tag "CaptureDialog"): lưu ảnh với tên filename rồi hiện hộp thông báo.
    /// </summary>
    public class CaptureScreen : MonoBehaviour
    {
        public string filename;
        public GameObject panel;

        /// <summary>
        /// Set filename before calling this: Path.Combine throws on a null name, and reusing a name
        /// overwrites the earlier file.
        /// </summary>
        public void Show()
        {
            StartCoroutine(Capture());
        }

        // The screen can be read once the frame is drawn.
        IEnumerator Capture()
        {
            yield return new WaitForEndOfFrame();
            Texture2D texture = new Texture2D(Screen.width, Screen.height);
            texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            texture.Apply();
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), texture.EncodeToPNG());
            panel.SetActive(true);
        }

        public void Hide()
        {
            panel.SetActive(false);
        }
    }
}
