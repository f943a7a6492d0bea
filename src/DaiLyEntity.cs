/*
 * Holds name, username, phone and address labels plus a button for one row.
 */
using UnityEngine;
using UnityEngine.UI;

public class DaiLyEntity : MonoBehaviour {
	public Text txtName;
	public Text txtUserName;
	public Text txtPhone;
	public Text txtAddress;
	public Button button;
}
