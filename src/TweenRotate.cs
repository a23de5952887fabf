/*
 * Turns a GameObject's Euler angles from a start value to start plus change over time. It follows
 * the same delay, clamp and self-destroy flow as the move tween. Unlike that one, it writes the
 * angles before signalling completion, and a NaN component becomes 0 rather than the start angle.
 */
using UnityEngine;

public class TweenRotate : TweenIt
{
	private float mTime;
	private bool mUpdate;
	public void RotateBy (GameObject tweenObject, Vector3 changeInRotation, float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		mStartRotation = tweenObject.transform.eulerAngles;
		mChangeInRotation = changeInRotation;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
	}

	public void RotateTo (GameObject tweenObject, Vector3 targetRotation, float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		mStartRotation = tweenObject.transform.eulerAngles;
		// eulerAngles reads back in the range 0 to 360, and the change is a plain difference.
		// Going from 350 to a target of 10 gives -340, so the object turns the long way.
		mChangeInRotation = targetRotation - mStartRotation;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
	}

	public void RotateFrom (GameObject tweenObject, Vector3 startRotation, float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		mStartRotation = startRotation;
		mChangeInRotation = tweenObject.transform.eulerAngles - startRotation;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
	}

	public void startAction(GameObject tweenObject, Vector3 startRotation, Vector3 changeInRotation, float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		mStartRotation = startRotation;
		mChangeInRotation = changeInRotation;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
		mUpdate = true;
	}
	private void Update()
	{
		if(mUpdate && mDelay > 0)
		{
			// Example with a 0.5 delay and 0.2 s frames: mTime reaches 0.6 on the third frame and
			// is reset to 0. The block below then adds that frame's 0.2 again, so the frame that
			// ends the delay also counts toward the duration.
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
		transform.eulerAngles = TweenMotion(mTime, mStartRotation, mChangeInRotation, mDuration);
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
		if(double.IsNaN(returnValue.x)) 
			returnValue.x = 0;
		if(double.IsNaN(returnValue.y)) 
			returnValue.y = 0;
		if(double.IsNaN(returnValue.z)) 
			returnValue.z= 0;
		return returnValue;
	}
}
