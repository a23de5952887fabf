/*
 * Moves a GameObject's world position along an eased path. MoveBy, MoveTo and MoveFrom only record
 * the start and the change, while startAction also sets mUpdate, and Update does nothing until
 * that flag is set. Update then waits out the delay, advances mTime each frame, and eases each
 * axis through ApplyTween until the duration is reached, at which point the component destroys
 * itself.
 */
using UnityEngine;

public class TweenMove : TweenIt
{
	private float mTime;
	private bool mUpdate;
	public void MoveBy (GameObject tweenObject, Vector3 changeInPosition, float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		mStartPosition = tweenObject.transform.position;
		mChangeInPosition = changeInPosition;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
	}

	public void MoveTo (GameObject tweenObject, Vector3 targetPosition, float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		mStartPosition = tweenObject.transform.position;
		mChangeInPosition = targetPosition - mStartPosition;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
	}

	public void MoveFrom (GameObject tweenObject, Vector3 startPosition, float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		mStartPosition = startPosition;
		// The current position becomes the end point, so the first applied frame puts the object
		// back near startPosition.
		mChangeInPosition = tweenObject.transform.position - startPosition;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
	}

	public void startAction(GameObject tweenObject, Vector3 startPosition, Vector3 changeInPosition, float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		mStartPosition = startPosition;
		mChangeInPosition = changeInPosition;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
		mUpdate = true;
	}
	private void Update()
	{
		// The delay is counted in mTime, which is then reset so the duration starts from zero.
		// Setting mDelay to -1 keeps this block from running again. Only a started tween counts it,
		// so a holder waiting in a sequence keeps its delay.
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
			// mTime is clamped so that the last frame lands exactly on mDuration, which the
			// equality test below relies on. With a duration of 0, the first frame completes at
			// once and ApplyTween keeps the start position.
			if(mTime > mDuration)
				mTime = mDuration;
			// Completion is signalled before the final position is written. Destroy takes effect
			// only after this frame, so DoAction still runs.
			if(mTime == mDuration)
			{
				mUpdate = false;
				OnActionComplete();
			}
			DoAction();
		}
	}
	
	private void DoAction()
	{
		// This writes to the transform of the object this component is attached to; mGameObject is
		// not read here.
		transform.position = TweenMotion(mTime, mStartPosition, mChangeInPosition, mDuration);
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
		// A NaN component falls back to the start value on that axis.
		if(double.IsNaN(returnValue.x)) 
			returnValue.x = b.x;
		if(double.IsNaN(returnValue.y)) 
			returnValue.y = b.y;
		if(double.IsNaN(returnValue.z)) 
			returnValue.z= b.z;
		return returnValue;
	}
}
