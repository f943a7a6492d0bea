using UnityEngine;

namespace Casino.Utility
{
    /// <summary>
    /// Nạp nhanh qua SMS: mở ứng dụng tin nhắn với số và nội dung.
    /// </summary>
    public static class QuickSMS
    {
        public static string number;
        public static string content;

        public static void Send()
        {
            Application.OpenURL("sms:" + number + "?body=" + content);
        }

        public static void Show()
        {
            Send();
        }
    }
}
