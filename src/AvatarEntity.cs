/*
 * Holds the UI image, name string and button for one avatar.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarEntity : MonoBehaviour {
	public Image imgAvatar;
	public string avatarname;
	public Button button = null;
}
