namespace Casino.Game
{
    /// <summary>
    /// Dữ liệu dùng chung giữa các màn: game đang chọn, tiền thưởng chờ báo.
    /// </summary>
    public static class ApplicationModel
    {
        public static int gameTypeSelected = -1;
        public static double bonusCoin;
        public static string messageBonusCoin = string.Empty;
    }
}
