/*
 * Calls a stored parameterless delegate once, after an optional delay, then removes itself through
 * OnActionComplete. CallBackFunc only records the values; startAction arms mUpdate so that Update
 * can fire.
 */
using UnityEngine;

public class TweenFunc : TweenIt
{
	float mTime = 0.0f;
	
	bool mUpdate = false;
	
	public void CallBackFunc(GameObject tweenObject, CallFunc func , float delay)
	{
		mGameObject = tweenObject;	
		mFunc = func;
		mDelay = delay;

	}
	
	public void startAction(GameObject tweenObject, CallFunc func, float delay)
	{	
		mGameObject = tweenObject;
		mFunc = func;
		mDelay = delay;
		mUpdate = true;        
	}
	
	void Update()
	{
		
		// The delay is counted only after startAction. A delay of 0 or less fires on the first
		// Update.
		if (mUpdate && mDelay > 0)
		{
			
			mTime += Time.deltaTime;
			
			if (mTime <= mDelay)
				return;
			else
			{
				mDelay = -1;
				mTime = 0;
			}
			
		}
		
		if (mUpdate)
		{
			mUpdate = false;
			
			DoAction();

			OnActionComplete();
		}	
		
	}
	
	private void DoAction()
	{
		mFunc ();            
	}
	
	public override void OnActionComplete()
	{
		base.OnActionComplete();
		
		Destroy(this);
	}
}
