namespace Casino.Utility
{
    public static class Config
    {
        public const string SFS_DEFAULT_HOST = "127.0.0.1";
        public const int SFS_DEFAULT_TCP_PORT = 9933;
    }
}
