/*
 * Animates the colour of a UI Image, UI Text, SpriteRenderer or TextMesh, checked in that order;
 * the first one found is used. ColorBy, ColorTo and ColorFrom only record a start colour and a
 * per-channel change, which Tween.DoAction copies into a new TweenColor on the target. startAction
 * stores the same values and sets mUpdate. Update then waits out the delay, advances mTime up to
 * mDuration and writes the eased colour each frame. On reaching the end it calls OnActionComplete,
 * which removes this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenColor : TweenIt
{
	float mTime = 0.0f;
	
	bool mUpdate = false;
	
	/// <summary>
	/// The change is used as given. For example, start alpha 0.2 with change alpha 0.5 ends the
	/// tween at 0.7.
	/// </summary>
	public void ColorBy(GameObject tweenObject, Color changeInColor , float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;

		if (tweenObject.GetComponent<Image> () != null) {
			mStartColor = tweenObject.GetComponent<Image> ().color;
		} else if (tweenObject.GetComponent<Text> () != null) {
			mStartColor = tweenObject.GetComponent<Text> ().color;
		}
        else if(tweenObject.GetComponent<SpriteRenderer>() != null)
        {
            mStartColor = tweenObject.GetComponent<SpriteRenderer> ().color;
        }
        else if (tweenObject.GetComponent<TextMesh> () != null) {
			mStartColor = tweenObject.GetComponent<TextMesh>().color;
		}

		mChangeInColor = changeInColor;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
	}

	public void ColorTo(GameObject tweenObject, Color targetColor , float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		
		if (tweenObject.GetComponent<Image> () != null) {
			mStartColor = tweenObject.GetComponent<Image>().color;
		} else if (tweenObject.GetComponent<Text> () != null) {
			mStartColor = tweenObject.GetComponent<Text>().color;
		}
        else if(tweenObject.GetComponent<SpriteRenderer>() != null)
        {
            mStartColor = tweenObject.GetComponent<SpriteRenderer>().color;
        }
        else if (tweenObject.GetComponent<TextMesh> () != null) {
			mStartColor = tweenObject.GetComponent<TextMesh>().color;
		}		

		// Unity colours subtract per channel. Start (1,1,1,1) to target (1,0,0,0.5) gives a change
		// of (0,-1,-1,-0.5).
		mChangeInColor = targetColor - mStartColor;
		
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;		
	}

	/// <summary>
	/// Runs from the given colour back to the object's current one: the change is current minus
	/// start.
	/// </summary>
	public void ColorFrom(GameObject tweenObject, Color startColor , float duration, float delay, TweenType tweenType)
	{
		mGameObject = tweenObject;
		mStartColor = startColor;
		
		if (tweenObject.GetComponent<Image> () != null) {
			mChangeInColor = tweenObject.GetComponent<Image>().color - startColor;
		} else if (tweenObject.GetComponent<Text> () != null) {
			mChangeInColor = tweenObject.GetComponent<Text>().color - startColor;
		}
        else if(tweenObject.GetComponent<SpriteRenderer>() != null)
        {
            mChangeInColor = tweenObject.GetComponent<SpriteRenderer>().color - startColor;
        }
        else if (tweenObject.GetComponent<TextMesh> () != null) {
			mChangeInColor = tweenObject.GetComponent<TextMesh>().color - startColor;
		}


		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;
	}
	
	public void startAction(GameObject tweenObject, Color startColor, Color changeInColor, float duration, float delay, TweenType tweenType)
	{
		// The driven object is the one this component sits on. Tween.DoAction adds the component
		// to the target, so there it matches tweenObject.
		mGameObject = this.gameObject;
		mStartColor = startColor;
		mChangeInColor = changeInColor;
		mDuration = duration;
		mDelay = delay;
		mTweenType = tweenType;

		mUpdate = true;
	}
	
	void Update()
	{
		// Delay phase: mTime counts up until it passes mDelay. mDelay then becomes -1 so this
		// block is skipped from then on, and mTime restarts at 0. With a delay of 1 and 0.4 s
		// frames, the first two frames return at 0.4 and 0.8. The third reaches 1.2, resets, and
		// falls through to animate with mTime 0.4.
		if (mDelay > 0)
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
			mTime += Time.deltaTime;
			
			// Clamping makes the last step land exactly on mDuration, so the equality test below
			// fires once.
			if (mTime > mDuration)
				mTime = mDuration;
			
			if(mTime == mDuration)
			{
				mUpdate = false;
				// Destroy inside OnActionComplete is deferred to the end of the frame, so the
				// DoAction call below still applies the colour at mTime equal to mDuration.
				OnActionComplete();
			}
			
			DoAction();
		}
	}
	
	private void DoAction()
	{
		
		// The component is looked up again every frame, using the same Image, Text,
		// SpriteRenderer, TextMesh order as the record methods.
		if (mGameObject.GetComponent<Image> () != null) {
			mGameObject.GetComponent<Image>().color = TweenMotion(mTime, mStartColor, mChangeInColor, mDuration);
		} else if (mGameObject.GetComponent<Text> () != null) {
			mGameObject.GetComponent<Text>().color = TweenMotion(mTime, mStartColor, mChangeInColor, mDuration);
		}
        else if(mGameObject.GetComponent<SpriteRenderer>() != null)
        {
            mGameObject.GetComponent<SpriteRenderer> ().color = TweenMotion(mTime, mStartColor, mChangeInColor, mDuration);
        }
        else if (mGameObject.GetComponent<TextMesh> () != null) {
			mGameObject.GetComponent<TextMesh>().color = TweenMotion(mTime, mStartColor, mChangeInColor, mDuration);
		}
	}
	
	public override void OnActionComplete()
	{
		base.OnActionComplete();
		
		Destroy(this);
	}
	
	private Color TweenMotion(float t, Color b, Color c, float d)
	{
		return GetTween (t, b, c, d);
	}
	
	private Color GetTween (float t, Color b, Color c, float d)
	{
		// Every channel is overwritten below, so the white starting value never shows.
		Color retValue = Color.white;
		
		retValue.r = this.ApplyTween (t, b.r, c.r, d, mTweenType);
		retValue.g = this.ApplyTween (t, b.g, c.g, d, mTweenType);
		retValue.b = this.ApplyTween (t, b.b, c.b, d, mTweenType);
		retValue.a = this.ApplyTween (t, b.a, c.a, d, mTweenType);

		// fall back to the start value where the easing produced NaN
		if(double.IsNaN(retValue.r))
		{
			retValue.r = b.r;
		}

		if(double.IsNaN(retValue.g))
		{
			retValue.g = b.g;
		}

		if(double.IsNaN(retValue.b))
		{
			retValue.b = b.b;
		}

		if(double.IsNaN(retValue.a))
		{
			retValue.a = b.a;
		}

		return retValue;
	}	
	
	
}
