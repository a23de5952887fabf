/*
 * Shows one dialog at a time, built from the DialogBox resource prefab, with a button for each
 * label and method-name pair. A click is routed back to a calling object by name through
 * SendMessage. Show replaces any open dialog, ShowDialog fills in the text and buttons, and
 * OnClicked plays the click sound, sends the message and destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogBox : MonoBehaviour {

	public GameObject _ButtonPanel;
	public Text _PopUpText;
	public GameObject _Button;

	GameObject mCallingObject;

	static GameObject mDialogBox;

	public static GameObject Show(string popUpText, params object[] objList)
	{
		if (mDialogBox != null) {
		Destroy (mDialogBox);
		}

		mDialogBox = (GameObject)Instantiate (Resources.Load ("DialogBox"));
		mDialogBox.GetComponent<DialogBox> ().ShowDialog (popUpText,objList);
		return mDialogBox;
	}

	void ShowDialog(string popUpText, params object[] objList)
	{
		_PopUpText.text = popUpText;
		// objList holds label and method pairs, with the caller as the last element. For example,
		// with ("Yes", "OnYes", "No", "", caller), buttons are made at i = 0 and 2, and "No" gets
		// no method name.
		for (int i = 0; i < objList.Length-1; i++) {
			if (i % 2 == 0) {
				GameObject tempButton = (GameObject)Instantiate (_Button);
				tempButton.GetComponentInChildren<Text> ().text = objList [i].ToString ();

				tempButton.transform.SetParent (_ButtonPanel.transform);
				tempButton.transform.localScale = Vector3.one;

				if (!string.IsNullOrEmpty (objList [i + 1].ToString ())) {

					tempButton.GetComponent<DialogBoxBtn> ().MethodName = objList [i + 1].ToString ();
				}
			}
		}
		mCallingObject = objList [objList.Length - 1] as GameObject;
		// The template button is hidden only after it has been cloned, so the clones stay active.
		_Button.SetActive (false);
	}

	public void OnClicked(GameObject buttonClicked)
	{
		AudioManager.pAudioManager.OnBtnClick ();

		if (!string.IsNullOrEmpty (buttonClicked.GetComponent<DialogBoxBtn> ().MethodName)) {
			mCallingObject.SendMessage (buttonClicked.GetComponent<DialogBoxBtn> ().MethodName, SendMessageOptions.DontRequireReceiver);
		}
		Destroy (gameObject);
	}

}
