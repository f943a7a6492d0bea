/*
 * Holds a gamezone string plus icon, background and border images for selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEntity : MonoBehaviour {
	public Button button;
	public string gamezone;
	public Image icon;
	public Image imgBackground;
	public Image imgBorderSelected;
	public Image imgBorder;
}
