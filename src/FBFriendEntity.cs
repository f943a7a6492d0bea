/*
 * Holds a friend's name label, id, avatar image and a check button.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBFriendEntity : MonoBehaviour {

	public Button button;
	public Text name;
	public string id;
	public Image avatar;
	public Button check;
}
