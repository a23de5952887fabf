/*
 * Stores the settings that the tween components share, and turns elapsed time into an eased value.
 * A subclass fills in a start value b, a change c, a duration d and a curve type, then each frame
 * calls ApplyTween once per vector component with the time elapsed so far. Each curve maps t from
 * 0 to d onto a value running from b to b + c, and some curves overshoot or oscillate on the way.
 */
using UnityEngine;

public class TweenIt : MonoBehaviour {
	public GameObject mGameObject;
	public Vector3 mStartPosition;
	public Vector3 mChangeInPosition;
	public Vector3 mStartRotation;
	public Vector3 mChangeInRotation;
	public Vector3 mStartScale;
	public Vector3 mChangeInScale;
	public Color mStartColor;
	public Color mChangeInColor;
	public float mDelay;
	public float mDuration;
	public TweenType mTweenType;
	public ActionType mActionType; 
	/// <summary>
	/// Child tweens for the grouping subclasses, filled by Sequence and Spawn.
	/// </summary>
	public TweenIt[] mTweenList;
	public CallFunc mFunc; 
	public delegate void CallFunc();
	
	public virtual void OnActionComplete(){}

    public float ApplyTween(float t, float b, float c, float d, TweenType tweenType)
    {
        // A zero duration would divide by zero and a zero change cannot move anything, so both
        // cases return the start value. For example, d = 0 leaves an object where it began.
        if (d == 0 || c == 0)
        { 
            return b; 
        }

        switch (tweenType) 
        {
			case TweenType.LINEAR:
				// Example: t = 1, d = 2, b = 0, c = 10 gives 5, which is halfway.
				return c*t/d + b;

			case TweenType.EASE_IN_QUDRATIC:
				t /= d;
				return c*t*t + b;

			case TweenType.EASE_OUT_QUADRATIC:
				t /= d;
				return -c * t*(t-2f) + b;

			case TweenType.EASE_IN_OUT_QUADRATIC:
				// Time is counted in half-durations so each half gets its own curve. With t = 1, d
				// = 2, b = 0, c = 10, t stays 1, skips the first branch, drops to 0 and returns 5.
				t /= d/2;
				if (t < 1) return c/2*t*t + b;
				t--;
				return -c/2 * (t*(t-2) - 1) + b;

			case TweenType.EASE_IN_CUBIC:
				t /= d;
				return c*t*t*t + b;

			case TweenType.EASE_OUT_CUBIC:
				t /= d;
				t--;
				return c*(t*t*t + 1) + b;

			case TweenType.EASE_IN_OUT_CUBIC:
				t /= d/2;
				if (t < 1) return c/2*t*t*t + b;
				t -= 2;
				return c/2*(t*t*t + 2) + b;
			
			case TweenType.EASE_IN_QUARTIC:
				t /= d;
				return c*t*t*t*t + b;

			case TweenType.EASE_OUT_QUARTIC:
				t /= d;
				t--;
				return -c * (t*t*t*t - 1) + b;
			
			case TweenType.EASE_IN_OUT_QUARTIC:
				t /= d/2;
				if (t < 1) return c/2*t*t*t*t + b;
				t -= 2;
				return -c/2 * (t*t*t*t - 2) + b;
			
			case TweenType.EASE_IN_QUINTIC:
				t /= d;
				return c*t*t*t*t*t + b;

			case TweenType.EASE_OUT_QUINTIC:
				t /= d;
				t--;
				return c*(t*t*t*t*t + 1) + b;
			
			case TweenType.EASE_IN_OUT_QUINTIC:
				t /= d/2;
				if (t < 1) return c/2*t*t*t*t*t + b;
				t -= 2;
				return c/2*(t*t*t*t*t + 2) + b;
			
			case TweenType.EASE_IN_SINIUSOIDAL:
				return -c * Mathf.Cos(t/d * (Mathf.PI/2)) + c + b;

			case TweenType.EASE_OUT_SINIUSOIDAL:
				return c * Mathf.Sin(t/d * (Mathf.PI/2)) + b;

			case TweenType.EASE_IN_OUT_SINIUSOIDAL:
				return -c/2 * (Mathf.Cos(Mathf.PI*t/d) - 1) + b;
			
			case TweenType.EASE_IN_EXPONENTIAL:
		        // At t = 0 this yields b + c/1024 rather than exactly b, because 2 to the power
		        // -10 is not zero.
		        return c * Mathf.Pow(2, 10 * (t/d - 1)) + b;
			
			case TweenType.EASE_OUT_EXPONENTIAL:
				return c * (-Mathf.Pow(2, -10 * t/d) + 1) + b;
			
			case TweenType.EASE_IN_OUT_EXPONENTIAL:
				t /= d/2;
				if (t < 1) return c/2 * Mathf.Pow(2, 10 * (t - 1)) + b;
				t--;
				return c/2 * (-Mathf.Pow(2, -10 * t) + 2) + b;
			
			case TweenType.EASE_IN_CIRCULAR:
				t /= d;
				return -c * (Mathf.Sqrt(1f - t*t) - 1f) + b;

			case TweenType.EASE_OUT_CIRCULAR:
				t /= d;
				t--;
				return c * Mathf.Sqrt(1f - t*t) + b;

			case TweenType.EASE_IN_OUT_CIRCULAR:
				t /= d/2f;
				if (t < 1f) return -c/2 * (Mathf.Sqrt(1f - t*t) - 1f) + b;
				t -= 2f;
				return c/2f * (Mathf.Sqrt(1f - t*t) + 1f) + b;
			
			case TweenType.EASE_IN_ELASTIC:
				float s1 = 1.70158f;
				float p1 = 0;
				float a1 = c;
				// The start and the end are returned directly, and the period is 0.3 of the
				// duration. Because a1 starts equal to c, both branches below leave s1 at p1/4,
				// since asin(1) is a quarter turn.
				if (t==0) return b;  if ((t /= d)==1) return b+c;  if (p1 <= 0f) p1 = d*.3f;
				if (a1 < Mathf.Abs(c)) { a1=c; s1=p1/4f; }
				else s1 = p1/(2*Mathf.PI) * Mathf.Asin (c/a1);
				return -(a1*Mathf.Pow(2f,10*(t-=1))*Mathf.Sin( (t*d-s1)*(2*Mathf.PI)/p1 )) + b;

			case TweenType.EASE_OUT_ELASTIC:
				float s6 = 1.70158f;
				float p6 = 0;
				float a6 = c;
				if (t==0) return b;  if ((t /= d)==1) return b+c;  if (p6 <= 0f) p6 = d*.3f;
				if (a6 < Mathf.Abs(c)) { a6=c; s6=p6/4f; }
				else s6 = p6/(2*Mathf.PI) * Mathf.Asin (c/a6);
				return a6*Mathf.Pow(2f,-10*t) * Mathf.Sin((t*d-s6)*(2*Mathf.PI)/p6 ) + c + b;

			case TweenType.EASE_IN_OUT_ELASTIC:
				float s = 1.70158f;
				float p = 0;
				float a = c;
				// Here t counts half-durations, so the end test is t == 2, and the period is
				// stretched to 0.45 of the duration.
				if (t==0) return b;  if ((t /= d/2f)==2) return b+c;  if (p <= 0f) p = d*(.3f*1.5f);
				if (a < Mathf.Abs(c)) { a=c; s=p/4f; }
				else s = p/(2f*Mathf.PI) * Mathf.Asin (c/a);

				if (t < 1f) return -.5f*(a*Mathf.Pow(2f,10f*(t-=1))*Mathf.Sin( (t*d-s)*(2f*Mathf.PI)/p )) + b;
				return a*Mathf.Pow(2,-10*(t-=1) )*Mathf.Sin( (t*d-s)*2*Mathf.PI/p )*.5f + c + b;

			case TweenType.EASE_IN_BACK:
				float s2 = 1.70158f;
				return c*(t/=d)*t*((s2+1)*t - s2) + b;

			case TweenType.EASE_OUT_BACK:
				float s5 = 1.70158f;
				return c*((t=t/d-1f)*t*((s5+1)*t + s5) + 1f) + b;

			case TweenType.EASE_IN_OUT_BACK:
				float s4 = 1.70158f;
				// The overshoot constant is scaled by 1.525. Each branch returns, so the scaling
				// happens only once per call.
				if ((t/=d/2f) < 1f) return c/2f*(t*t*(((s4*=(1.525f))+1f)*t - s4)) + b;
				return c/2*((t-=2f)*t*(((s4*=(1.525f))+1f)*t + s4) + 2f) + b;

			case TweenType.EASE_IN_BOUNCE:
				float newtVal = 0;
				// This runs the out-bounce curve on reversed time d - t and subtracts the result
				// from c, which mirrors it. At t = 0, tVal is 1, newtVal is c, and the result is
				// b.
				float tVal = d - t;
				if ((tVal /= d) < (1/2.75)) 
				{
					newtVal = c * (7.5625f*tVal*tVal);
				}
				else if (tVal < (2/2.75))
				{
					newtVal = c * (7.5625f*(tVal-=(1.5f)	/2.75f)*tVal + .75f);
				}
				else if (tVal < (2.5/2.75))
				{
					newtVal = c * (7.5625f*(tVal-=(2.25f)	/2.75f)*tVal + .9375f);
				}
				else
				{
					newtVal = c * (7.5625f*(tVal-=(2.625f)	/2.75f)*tVal + .984375f);
				}
				return (c - newtVal) + b;

			case TweenType.EASE_OUT_BOUNCE:
				// The curve is four parabola arcs that split at 1/2.75, 2/2.75 and 2.5/2.75 of the
				// duration. At t = d the last arc gives 7.5625 × (0.125/2.75)² + 0.984375 = 1, so
				// the result is b + c.
				if ((t /= d) < (1/2.75)) 
				{
					return c * (7.5625f*t*t) + b;
				}
				else if (t < (2/2.75)) 
				{
					return c*(7.5625f*(t-=(1.5f)	/2.75f)*t + .75f) + b;
				}
				else if (t < (2.5/2.75)) 
				{
					return c*(7.5625f*(t-=(2.25f)	/2.75f)*t + .9375f) + b;
				}
				else 
				{
					return c*(7.5625f*(t-=(2.625f)	/2.75f)*t + .984375f) + b;
				}

			// A tween type without a case yields 0, not the start value.
			default: return 0;
		}
    }
}
