namespace Casino.Chan
{
    // Trạng thái bàn (gameState): server gửi WAITING, PLAYING, FINISH; các trạng thái khác là lúc máy khách chia bài, chạy hiệu ứng
    public enum GameState { WAITING, START, CARD_DISTRIBUTE, CARD_SORTING, PLAYING, FINISH, ANIMATION }

    // Việc người chơi đang đến lượt phải làm (playerState): ăn hoặc bốc, ăn hoặc dưới lá vừa bốc, chíu, đánh, chờ ù, xướng cước
    public enum PLAYER_STATE { GET, OPEN, CHIU, TURN, CHO_U, WAIT_RESULT }

    // Cách ván kết thúc (gameFinishType); 0: có người ù
    public enum GAME_FINISH_TYPE { HET_NOC = 1 }

    // Tên quân bài (4 lá mỗi quân), cũng là tên ảnh chữ thường trong Sprites/ChanCards
    public enum CARD_NAME
    {
        NULL, CHI_VAWN,
        NHI_VAWN, NHI_VAJN, NHI_SACH, TAM_VAWN, TAM_VAJN, TAM_SACH, TU_VAWN, TU_VAJN, TU_SACH,
        NGU_VAWN, NGU_VAJN, NGU_SACH, LUC_VAWN, LUC_VAJN, LUC_SACH, THAT_VAWN, THAT_VAJN, THAT_SACH,
        BAT_VAWN, BAT_VAJN, BAT_SACH, CUU_VAWN, CUU_VAJN, CUU_SACH
    }
}
