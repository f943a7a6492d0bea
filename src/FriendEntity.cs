/*
 * Holds avatar and state images, a username label, a star holder, and accept/remove buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendEntity : MonoBehaviour {
	public Image imgAvatar;
	public Image imgState;
	public Text username;
	public GameObject StarHolder;
	public Button btnAccept;
	public Button btnRemove;
}
