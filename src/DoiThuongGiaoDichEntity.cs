/*
 * Holds five text labels, including serial and amount, plus a button for one row.
 */
using UnityEngine;
using UnityEngine.UI;

public class DoiThuongGiaoDichEntity : MonoBehaviour {
	public Text txtSerial;
	public Text txtLoaiThe;
	public Text txtAmt;
	public Text txtHetHan;
	public Text txtNgayMua;
	public Button button;
}
