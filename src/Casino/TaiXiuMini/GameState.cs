namespace Casino.TaiXiuMini
{
    // Trạng thái phiên Tài Xỉu mini (gameState của server)
    public enum GameState
    {
        CHO_CHOI = 0,
        DAT_CUOC = 1,
        KET_THUC = 2
    }

    // Phiên bị dừng hay đang chạy (gameStop: 0 là tạm dừng, như "state" của màn quản trị)
    public enum eGameStop
    {
        STOPED = 0,
        RUNNING = 1
    }
}
