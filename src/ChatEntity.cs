/*
 * Holds one chat entry's button, two texts and image as public fields, without logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatEntity : MonoBehaviour {
	public Button button;
	public Text chatText;
	public Text playerName;
	public Image avata;
}
