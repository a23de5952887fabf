using UnityEngine;


public class RateHandler : MonoBehaviour
{
	public int _RateFrequency;

	static RateHandler mInstance;
	public string _iOS_URL;
	public string _android_URL;

	void Start()
	{
		// Instance stays null until this object's Start has run.
		mInstance = this;
	}

    public static RateHandler Instance
    {
        get { return mInstance; }
    }

    public void CheckRate()
	{
		// RateCount is 0 when never saved. With _RateFrequency 5, the prompt shows on the call
		// that reads 5, and the count restarts at 1.
		int iCount = PlayerPrefs.GetInt ("RateCount");

		if (iCount == _RateFrequency)
		{
			// Once RateDone is 1 the count only keeps growing, so the prompt never shows again.
			if (PlayerPrefs.GetInt ("RateDone") != 1)
			{
				iCount = 0;

                DialogBox.Show("Do you love playing SPIN.a.4 Trivia:IND vs NZ ? \n Please Rate Us", new object[] { "Now", "OnNowBtnClicked",
                    "Later", string.Empty, gameObject });               
            }
		}

		PlayerPrefs.SetInt ("RateCount", iCount + 1);
	}

	void OnNowBtnClicked()
	{
		PlayerPrefs.SetInt ("RateDone", 1);
#if UNITY_IOS
		Application.OpenURL(_iOS_URL);
#else
		Application.OpenURL(_android_URL);
#endif
	}
}
