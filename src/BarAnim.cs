using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animates a bar from a given value up to the value its caller has just set, over _AnimTime seconds.
/// </summary>
public abstract class BarAnim : MonoBehaviour
{
	public float _AnimTime = 1f;
	float mFrom, mTo, mTime;
	bool mRunning;

	protected abstract float pValue { get; set; }

	public void InitializeAnim(float from)
	{
		mTo = pValue;
		mFrom = from;
		mTime = 0f;
		mRunning = true;
		pValue = from;
	}

	void Update()
	{
		if (mRunning)
		{
			mTime += Time.deltaTime;
			float t = Mathf.Clamp(mTime / _AnimTime, 0f, 1f);
			pValue = mFrom + (mTo - mFrom) * t;
			mRunning = t < 1f;
		}
	}
}
