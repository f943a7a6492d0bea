/*
 * Holds one email entry's four texts, two images, description and two buttons as public fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmailEntity : MonoBehaviour {
	public Text txtTitle;
	public Text txtNoiDung;
	public Text txtNguoiGui;
	public Text txtNgayGui;
	public Image imgAvatar;
	public Image imgStatus;
	public string description;
	public Button btnDel;
	public Button button;
}
