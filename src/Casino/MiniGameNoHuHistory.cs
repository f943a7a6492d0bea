/*
 * Shows a pop-up list of player records taken from a SmartFox array. show opens the panel at zero
 * scale, destroys the old rows, builds one row per entry from a single prefab and animates the
 * panel to full size. Close_OnClick closes the pop-up only on clicks outside the panel, and hide
 * shrinks it before deactivating it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Sfs2X.Entities.Data;

namespace Casino
{
	public class MiniGameNoHuHistory : MonoBehaviour
	{
		public GameObject goHistoryPanel;
		public GameObject goHistoryContent;
		public bool isCanvasOverlay;

		public void Show(ISFSArray historyArray)
		{
			StartCoroutine(show(historyArray));
		}

		IEnumerator show(ISFSArray historyArray)
		{
			goHistoryPanel.SetActive (true);
			goHistoryPanel.transform.GetChild (0).localScale = Vector3.zero;


			// Destroy is deferred to the end of the frame, so childCount holds steady and every
			// old row is removed.
			for (int i = 0; i < goHistoryContent.transform.GetChild (0).childCount; i++) {
				Destroy (goHistoryContent.transform.GetChild (0).GetChild (i).gameObject);
			}


			for (int i = 0; i < historyArray.Size (); i++) {

				ISFSObject historyObj = historyArray.GetSFSObject (i);

				GameObject item = (GameObject)Instantiate (Resources.Load ("Prefaps/MiniGame/MiniNoHuHistoryItem"));
				item.transform.SetParent (goHistoryContent.transform.GetChild (0));
				item.transform.localScale = Vector3.one;
				item.transform.GetChild (0).GetComponent<Text> ().text = historyObj.GetUtfString ("displayName");
				item.transform.GetChild (1).GetComponent<Text> ().text = historyObj.GetUtfString ("createdDate");
				// The n0 format groups thousands with no decimals in the current culture. For
				// example, 1234567.8 becomes 1,234,568 under a culture that groups with commas.
				item.transform.GetChild (2).GetComponent<Text> ().text = string.Format ("{0:n0}", historyObj.GetDouble ("betCash"));
				item.transform.GetChild (3).GetComponent<Text> ().text = string.Format ("{0:n0}", historyObj.GetDouble ("totalCash"));
			}

			StartCoroutine(Commons.MoveObjectToLocalPos(goHistoryPanel.transform.GetChild(0).gameObject,goHistoryPanel.transform.GetChild(0).localPosition,Vector3.one,0.3f,true,false,0));

			yield return null;
		}


		public void Close_OnClick(){
			RectTransform panel = goHistoryPanel.transform.GetChild(0).GetComponent<RectTransform>();

			Vector2 mousePos = isCanvasOverlay ? (Vector2)Input.mousePosition : (Vector2)Camera.main.ScreenToWorldPoint (Input.mousePosition);

			Vector3[] corners = new Vector3[4];
			panel.GetWorldCorners(corners);

			// Corners 0 and 2 are the panel's bottom-left and top-right, so a click inside them
			// leaves the pop-up open.
			if (mousePos.x < corners[0].x || mousePos.x > corners[2].x|| mousePos.y < corners[0].y || mousePos.y > corners[2].y){
				StartCoroutine(hide());
			}
		}

		public void Hide_OnClick(){
			StartCoroutine(hide());
		}

		private IEnumerator hide(){
			goHistoryPanel.transform.GetChild (0).localScale = Vector3.one;
			StartCoroutine (Commons.MoveObjectToLocalPos (goHistoryPanel.transform.GetChild (0).gameObject, goHistoryPanel.transform.GetChild (0).localPosition, Vector3.zero, 0.3f, true, false, 0));
			// Waiting 0.4 s outlasts the 0.3 s shrink before the panel is turned off.
			yield return new WaitForSeconds (0.4f);
			goHistoryPanel.SetActive (false);
		}
	}
}
