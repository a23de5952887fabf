/*
 * Groups tweens and hands each one to Tween.DoAction in a single pass, then completes and removes
 * itself without waiting for them.
 */
using UnityEngine;

public class TweenSpawn : TweenIt
{
	public void Spawn (params TweenIt[] tweenItems)
	{
		mTweenList = tweenItems;
	}

	public void startAction(TweenIt[] tweenList)
	{
		for (int i=0; i<tweenList.Length; i++)
		{
			Tween.DoAction(tweenList[i]);
		}
		OnActionComplete();
	}
	
	public override void OnActionComplete()
	{
		base.OnActionComplete();
		Destroy(this);
	}
}
