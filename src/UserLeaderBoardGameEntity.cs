/*
 * Holds a button, four Text fields and an avatar Image for one leaderboard row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserLeaderBoardGameEntity : MonoBehaviour
{
    public Button button;

    public Text txtSTT;
    public Text txtUserName;
    public Text txtTotalGame;
    public Text txtWinGame;

    public Image avatar;
}
