/*
 * Sides: KHONG_CO for none, then DO and DEN.
 */
namespace Casino.CoTuong
{
    public enum ePhe
    {
        KHONG_CO,
        DO,
        DEN
    }
}
