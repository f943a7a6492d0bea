namespace Casino.Utility
{
    /// <summary>
    /// Vòng quay chờ: đang chờ server trả lời.
    /// </summary>
    public static class Waiting
    {
        public static bool IsShowing { get; private set; }

        public static void Start() { IsShowing = true; }

        public static void Stop() { IsShowing = false; }
    }
}
