/*
 * Sides: KHONG_CO for none, DO for red and DEN for black.
 */
namespace Casino.CoUp
{
    public enum ePhe
    {
        KHONG_CO,
        DO,
        DEN
    }
}
