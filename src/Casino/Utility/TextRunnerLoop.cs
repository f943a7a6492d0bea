using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Utility
{
    /// <summary>
    /// Dòng chữ chạy: chạy lần lượt các tin mới, hết tin thì lặp lại Text2Display.
    /// </summary>
    public class TextRunnerLoop : MonoBehaviour
    {
        public enum eRunType { BackWard, ForWard }

        public Text txtContent;
        public float speed = 1f;
        public eRunType runType = eRunType.BackWard;
        public string Text2Display = string.Empty;
        private readonly Queue<string> messages = new Queue<string>();
        private float offset;

        public void AddNewMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;
            messages.Enqueue(message);
            // đang chạy chữ mặc định thì chuyển ngay sang tin mới
            if (txtContent.text == Text2Display || txtContent.text == string.Empty)
                Next();
        }

        private void Next()
        {
            txtContent.text = messages.Count > 0 ? messages.Dequeue() : Text2Display ?? string.Empty;
            offset = 0;
        }

        void Update()
        {
            if (txtContent.text == string.Empty && (messages.Count > 0 || !string.IsNullOrEmpty(Text2Display)))
                Next();
            float width = ((RectTransform)transform).sizeDelta.x;
            // chạy hết khung và hết chữ thì sang tin tiếp theo
            if (offset > width + txtContent.text.Length * txtContent.fontSize * 0.6f)
                Next();
            offset += speed * 60 * Time.deltaTime;
            float x = runType == eRunType.BackWard ? width / 2 - offset : offset - width / 2;
            txtContent.transform.localPosition = new Vector3(x, txtContent.transform.localPosition.y, 0);
        }
    }
}
