/*
 * Shows the selected button's label in white and restores its earlier colour when it is deselected
 * or another button is selected. The previous label and colour are static, so all UIButton
 * instances share a single highlighted label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIButton : EventTrigger
{    
    static Color mPrevColor;
    static Text mPrevText;

    public override void OnSelect(BaseEventData eventData)
    {        
        base.OnSelect(eventData);

        if(mPrevText != null)
        {
            mPrevText.color = mPrevColor;
        }

        mPrevText = transform.GetComponentInChildren<Text>();
        // The colour is read before whitening so it can be restored later.
        mPrevColor = mPrevText.color;

        mPrevText.color = Color.white;
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);

        if (mPrevText != null)
        {
            mPrevText.color = mPrevColor;
        }
    }

}
