/*
 * Holds the text fields and button for one history row showing serial, type, amount, gold and
 * date.
 */
using UnityEngine;
using UnityEngine.UI;

public class NapTienHistoryEntity : MonoBehaviour {

    public Text txtSerial;
    public Text txtLoaiThe;
    public Text txtAmt;
    public Text txtGold;
    public Text txtNgayNap;
    public Button button;
}
