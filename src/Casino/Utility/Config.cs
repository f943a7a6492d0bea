namespace Casino.Utility
{
    public static class Config
    {
        public static string SFS_DEFAULT_HOST = "127.0.0.1";
        public static int SFS_DEFAULT_TCP_PORT = 9933;
        // Ảnh luật chơi Poker mini: server cấu hình, ở đây chưa có nơi cấp
        public static string StaticConfigLuatChoiPokerMiniImageUrl = string.Empty;
    }
}
