using System.Collections;
using UnityEngine;

public class TweenSequence : TweenIt
{
	public void Sequence (params TweenIt[] tweenItems)
	{
		mTweenList = tweenItems;
	}

	/// <summary>
	/// The array passed here runs, not the one stored by Sequence.
	/// </summary>
	public void startAction(TweenIt[] tweenList)
	{
		StartCoroutine(DoAction(tweenList));
	}

	IEnumerator DoAction(TweenIt[] tweenList)
	{
		for (int i=0; i<tweenList.Length; i++)
		{
			Tween.DoAction(tweenList[i]);
			// Each item gets its delay plus its duration before the next one starts. An empty
			// array completes at once.
			yield return new WaitForSeconds(tweenList[i].mDelay + tweenList[i].mDuration);
		}
		OnActionComplete();
	}
	
	public override void OnActionComplete()
	{
		base.OnActionComplete();
		Destroy(this);
	}
}
