/*
 * Holds three Inspector-assigned Text references for one rate row.
 */
using UnityEngine;
using UnityEngine.UI;
public class TyGiaEntity : MonoBehaviour {

    public Text txtLoaiThe;
    public Text txtGiaBan;
    public Text txtVatPhamInfo;

}
