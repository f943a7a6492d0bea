namespace Casino.SamLoc
{
    // Lá bài: chưa chia, trên tay, đã đánh ra bàn
    public enum CardState
    {
        AN,
        TREN_TAY,
        TREN_BAN
    }
}
