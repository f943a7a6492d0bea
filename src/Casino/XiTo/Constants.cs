/*
 * Lists Xì Tố player actions; TEN_ACTION gives each one's display name, indexed by its ActionType
 * value.
 */
namespace Casino.XiTo
{
    public enum ActionType
    {
        NONE,
        UP_BO,
        THEO,
        TO,
        TAT_TAY,
        NHUONG
    }

    public class Constants
    {
        // Tên hành động theo ActionType
        public static string[] TEN_ACTION = { string.Empty, "úp bỏ", "theo", "tố", "tất tay", "nhường" };
    }
}
