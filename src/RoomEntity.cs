/*
 * Holds one room row: its id, user count, bet amount as both text and value, a lock image and
 * table images.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomEntity : MonoBehaviour {

    public Button button;
    public int roomID;
    public Text roomNo;
    //so nguoi co trong phong
    public int roomUserCount;
    //muc cuoc
    public Text roomBetMoneyString;
    /// <summary>
    /// The numeric bet, kept beside its display string for use without parsing.
    /// </summary>
    public double roomBetMoneyVal;
    //khoa phong 
    public Image imgLock;
    /// <summary>
    /// Table images are numbered from 2 to 9.
    /// </summary>
    public Image imgTable2;
    public Image imgTable3;
    public Image imgTable4;
    public Image imgTable5;
    public Image imgTable6;
    public Image imgTable7;
    public Image imgTable8;
    public Image imgTable9;
}
