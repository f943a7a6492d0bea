namespace Casino.XocDia
{
    // Trạng thái bàn: trống ván (giữa hai ván, được làm cái) hay đang chơi (được đặt cược)
    public enum GameState
    {
        TRONG_VAN,
        DANG_CHOI
    }
}
