/*
 * Turns on the popup background and puts the given message in its text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingWait : MonoBehaviour
{
    public Image _PopUpBg;
    public Text _Text;


    public void SetText(string popupTxt)
    {
        _PopUpBg.enabled = true;
        _Text.text = popupTxt;
    }

}
