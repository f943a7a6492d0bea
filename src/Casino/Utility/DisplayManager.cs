using UnityEngine;

namespace Casino.Utility
{
    /// <summary>
    /// Quản lý màn hình: giữ màn hình luôn sáng khi chơi.
    /// </summary>
    public class DisplayManager : MonoBehaviour
    {
        private static DisplayManager displayManager;

        public static DisplayManager Instance()
        {
            if (displayManager == null)
            {
                displayManager = new GameObject("DisplayManager").AddComponent<DisplayManager>();
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
            }
            return displayManager;
        }
    }
}
