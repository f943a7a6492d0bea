/*
 * References the price, item info, percent text, button and icon of one purchase row.
 */
using UnityEngine;
using UnityEngine.UI;

public class NapTienEntity : MonoBehaviour {

    public Text txtGiaBan;
    public Text txtVatPhamInfo;
    public Text txtPercent;
    public Button button;
    public Image imgIcon;
}
