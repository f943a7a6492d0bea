using UnityEngine.UI;

namespace Casino.Utility
{
    /// <summary>
    /// Extension methods that jump a ScrollRect vertically: normalized 1 is the top, 0 the bottom.
    /// </summary>
    public static class ScrollRectExtensions
    {
        public static void ScrollToTop(this ScrollRect scrollRect)
        {
            scrollRect.verticalNormalizedPosition = 1f;
        }

        public static void ScrollToBottom(this ScrollRect scrollRect)
        {
            scrollRect.verticalNormalizedPosition = 0f;
        }
    }
}
