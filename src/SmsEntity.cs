/*
 * Holds the texts and button for one SMS option row.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmsEntity : MonoBehaviour
{

    public Text txtLoaiThe;
    public Text txtMenhGia;
    public Text txtQuyDoi;
    public Text txtCuPhap;
    public Button button;

}
