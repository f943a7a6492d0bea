namespace Casino.MauBinh
{
    /// <summary>
    /// Loại chi, yếu trước mạnh sau (Chi so theo thứ tự này).
    /// </summary>
    public enum PairType
    {
        MAU_THAU,
        DOI,
        THU,
        SAM_CO,
        SANH,
        THUNG,
        CU_LU,
        TU_QUY,
        THUNG_PHA_SANH
    }
}
