using UnityEngine;

public class TweenSpawn : TweenIt
{
	public void Spawn (params TweenIt[] tweenItems)
	{
		mTweenList = tweenItems;
	}

	/// <summary>
	/// Starts every item in the same frame and removes itself right away, without waiting for them.
	/// </summary>
	public void startAction(TweenIt[] mTweenList)
	{
		for (int i=0; i<mTweenList.Length; i++)
		{
			Tween.DoAction(mTweenList[i]);
		}
		OnActionComplete();
	}
	
	public override void OnActionComplete()
	{
		base.OnActionComplete();
		Destroy(this);
	}
}
