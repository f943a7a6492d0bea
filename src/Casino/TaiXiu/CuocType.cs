namespace Casino.TaiXiu
{
    // Cửa cược (kieuCuoc)
    public enum CuocType
    {
        TAI = 0,
        XIU = 1
    }
}
