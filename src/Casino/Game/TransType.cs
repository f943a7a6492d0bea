namespace Casino.Game
{
    // loại giao dịch gửi trong GET_GIAO_DICH
    public enum TransType
    {
        NAPTHE,
        CHUYENTIEN,
        TRUCHO,
        THUONG
    }

    public enum ScrollType
    {
        SCROLL_LEFT,
        SCROLL_RIGHT
    }

    // thứ tự các ô chữ con trong dòng giao dịch (Prefaps/Lobby/TransItem)
    public enum TransItem
    {
        DATE,
        CASH,
        CONTENT,
        USERID,
        GAMENAME
    }
}
