namespace Casino.CoUp
{
    // Tên quân cờ: tên viết thường ghép với phe là tên sprite (xe_do, ma_den, ...)
    public enum eQuanCo
    {
        KHONG_CO,
        TUONG,
        SY,
        TINH,
        XE,
        PHAO,
        MA,
        TOT
    }
}
