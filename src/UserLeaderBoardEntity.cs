/*
 * References for one leaderboard row: rank, name, VIP, level and amount texts, a medal, coin and
 * avatar images, and holders for cash or stars.
 */
using Casino;
using UnityEngine;
using UnityEngine.UI;

public class UserLeaderBoardEntity : MonoBehaviour
{
    public Button button;
    public Image imgHuyChuong;

    public Text txtUserName;
    public Text txtVipName;
    public Text txtLevel;
    public Text txtAmt;
    public Text txtStt;
    public Image imgCoin;

    public GameObject panel;
    public GameObject cashHolder;
    public GameObject cashHolder_K;
    public GameObject starHolder;

    /// <summary>
    /// Five separate star images, one per star slot.
    /// </summary>
    public Image imgStar1;
    public Image imgStar2;
    public Image imgStar3;
    public Image imgStar4;
    public Image imgStar5;

    public Image avatar;
    public Image avatarKhung;
    public Image imgTop1;
}
