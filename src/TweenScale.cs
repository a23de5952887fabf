/*
 * Changes a GameObject's local scale from a start value by a change over the duration, using the
 * same delay, clamp and completion steps as the rotation tween. The By, To and From setups only
 * fill in fields; startAction is what arms Update.
 */
using UnityEngine;

public class TweenScale : TweenIt
{
	private float mTime;
	private bool mUpdate;
	public void ScaleBy (GameObject tweenObject, Vector3 changeInScale, float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		mStartScale = tweenObject.transform.localScale;
		mChangeInScale = changeInScale;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
	}
	
	public void ScaleTo (GameObject tweenObject, Vector3 targetScale, float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		mStartScale = tweenObject.transform.localScale;
		// Example: going from (1,1,1) to (2,2,2) gives a change of (1,1,1). ScaleBy instead takes
		// changeInScale as given.
		mChangeInScale = targetScale - mStartScale;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
	}

	public void ScaleFrom (GameObject tweenObject, Vector3 startScale, float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		mStartScale = startScale;
		mChangeInScale = tweenObject.transform.localScale - startScale;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
	}

	public void startAction(GameObject tweenObject, Vector3 startScale, Vector3 changeInScale, float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		mStartScale = startScale;
		mChangeInScale = changeInScale;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
		mUpdate = true;
	}
	private void Update()
	{
		if(mUpdate && mDelay > 0)
		{
			mTime += Time.deltaTime;
			if(mTime <= mDelay)
				return;
			else
			{
				mDelay = -1;
				mTime = 0;
			}
		}
		if(mUpdate)
		{
			mTime += Time.deltaTime;
			if(mTime > mDuration)
				mTime = mDuration;
			// Applying the scale before the completion check makes the last frame write b + c for
			// curves that end there.
			DoAction();
			if(mTime == mDuration)
			{
				mUpdate = false;
				OnActionComplete();
			}
		}
	}
	
	private void DoAction()
	{
		// localScale is relative to the parent, so this sets the size relative to the parent, not
		// the world size.
		transform.localScale = TweenMotion(mTime, mStartScale, mChangeInScale, mDuration);
	}
	
	public override void OnActionComplete()
	{
		base.OnActionComplete();
		Destroy(this);
	}
	
	private Vector3 TweenMotion(float t, Vector3 b, Vector3 c, float d)
	{
		return GetTween(t, b, c, d);
	}
	
	private Vector3 GetTween (float t, Vector3 b, Vector3 c, float d)
	{
		Vector3 returnValue = Vector3.zero;
		returnValue.x = ApplyTween(t, b.x, c.x, d, mTweenType);
		returnValue.y = ApplyTween(t, b.y, c.y, d, mTweenType);
		returnValue.z = ApplyTween(t, b.z, c.z, d, mTweenType);
		// A NaN on an axis keeps that axis at its start scale.
		if(double.IsNaN(returnValue.x)) 
			returnValue.x = b.x;
		if(double.IsNaN(returnValue.y)) 
			returnValue.y = b.y;
		if(double.IsNaN(returnValue.z)) 
			returnValue.z= b.z;
		return returnValue;
	}
}
