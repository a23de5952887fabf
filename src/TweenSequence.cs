using System.Collections;
using UnityEngine;

public class TweenSequence : TweenIt
{
	public void Sequence (params TweenIt[] tweenItems)
	{
		mTweenList = tweenItems;
	}

	/// <summary>
	/// The parameter hides the field, so the array passed here runs, not the one stored by
	/// Sequence.
	/// </summary>
	public void startAction(TweenIt[] mTweenList)
	{
		StartCoroutine(DoAction(mTweenList));
	}

	IEnumerator DoAction(TweenIt[] mTweenList)
	{
		for (int i=0; i<mTweenList.Length; i++)
		{
			Tween.DoAction(mTweenList[i]);
			// Each item gets its delay plus its duration before the next one starts. An empty
			// array completes at once.
			yield return new WaitForSeconds(mTweenList[i].mDelay + mTweenList[i].mDuration);
		}
		OnActionComplete();
	}
	
	public override void OnActionComplete()
	{
		base.OnActionComplete();
		Destroy(this);
	}
}
