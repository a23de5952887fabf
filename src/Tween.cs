/*
 * Builds tween actions in two stages. Each static factory creates a new empty GameObject, adds the
 * matching TweenIt component to it, stamps mActionType and has the component record the target and
 * parameters; nothing animates yet. DoAction then reads those recorded fields, adds a fresh
 * component of the same kind to the target object itself and starts it with startAction. Finally
 * it destroys the carrier GameObject, so a factory result must be passed to DoAction before its
 * values can take effect, and only once.
 */
using UnityEngine;

public class Tween : MonoBehaviour
{
	/// <summary>
	/// DoAction later reads only the recorded start value, change, duration, delay and easing. How
	/// the component's own By, To or From method fills the start and change fields therefore
	/// decides the motion, as TweenColor shows for colours.
	/// </summary>
	public static TweenMove MoveBy(GameObject tweenObject, Vector3 changeInPosition , float duration, float delay, TweenType tweenType)
	{
		// The carrier is a new, unnamed scene object that lives until DoAction destroys it.
		TweenMove tween = new GameObject().AddComponent<TweenMove>();
		tween.mActionType = ActionType.MOVEBY;

		tween.MoveBy(tweenObject, changeInPosition, duration, delay, tweenType);

		return tween;
	}
	public static TweenMove MoveTo(GameObject tweenObject, Vector3 changeInPosition , float duration, float delay, TweenType tweenType)
	{
		TweenMove tween = new GameObject().AddComponent<TweenMove>();
		tween.mActionType = ActionType.MOVETO;

		tween.MoveTo(tweenObject, changeInPosition, duration, delay, tweenType);

		return tween;
	}
	public static TweenMove MoveFrom(GameObject tweenObject, Vector3 changeInPosition , float duration, float delay, TweenType tweenType)
	{
		TweenMove tween = new GameObject().AddComponent<TweenMove>();
		tween.mActionType = ActionType.MOVEFROM;

		tween.MoveFrom(tweenObject, changeInPosition, duration, delay, tweenType);

		return tween;
	}

	public static TweenRotate RotateBy(GameObject tweenObject, Vector3 changeInRotation , float duration, float delay, TweenType tweenType)
	{
		TweenRotate tween = new GameObject().AddComponent<TweenRotate>();
		tween.mActionType = ActionType.ROTATEBY;
		
		tween.RotateBy(tweenObject, changeInRotation, duration, delay, tweenType);
		
		return tween;
	}
	public static TweenRotate RotateTo(GameObject tweenObject, Vector3 targetRotation , float duration, float delay, TweenType tweenType)
	{
		TweenRotate tween = new GameObject().AddComponent<TweenRotate>();
		tween.mActionType = ActionType.ROTATETO;
		
		tween.RotateTo(tweenObject, targetRotation, duration, delay, tweenType);
		
		return tween;
	}
	public static TweenRotate RotateFrom(GameObject tweenObject, Vector3 startRotation , float duration, float delay, TweenType tweenType)
	{
		TweenRotate tween = new GameObject().AddComponent<TweenRotate>();
		tween.mActionType = ActionType.ROTATEFROM;
		
		tween.RotateFrom(tweenObject, startRotation, duration, delay, tweenType);
		
		return tween;
	}

	public static TweenScale ScaleBy(GameObject tweenObject, Vector3 changeInScale , float duration, float delay, TweenType tweenType)
	{
		TweenScale tween = new GameObject().AddComponent<TweenScale>();
		tween.mActionType = ActionType.SCALEBY;
		
		tween.ScaleBy(tweenObject, changeInScale, duration, delay, tweenType);
		
		return tween;
	}
	public static TweenScale ScaleTo(GameObject tweenObject, Vector3 targetScale , float duration, float delay, TweenType tweenType)
	{
		TweenScale tween = new GameObject().AddComponent<TweenScale>();
		tween.mActionType = ActionType.SCALETO;
		
		tween.ScaleTo(tweenObject, targetScale, duration, delay, tweenType);
		
		return tween;
	}
	public static TweenScale ScaleFrom(GameObject tweenObject, Vector3 startScale , float duration, float delay, TweenType tweenType)
	{
		TweenScale tween = new GameObject().AddComponent<TweenScale>();
		tween.mActionType = ActionType.SCALEFROM;
		
		tween.ScaleFrom(tweenObject, startScale, duration, delay, tweenType);
		
		return tween;
	}

	public static TweenColor ColorBy(GameObject tweenObject, Color changeInColor , float duration, float delay, TweenType tweenType)
	{
		TweenColor tween = new GameObject().AddComponent<TweenColor>();
		tween.mActionType = ActionType.COLORBY;
		
		tween.ColorBy(tweenObject, changeInColor, duration, delay, tweenType);
		
		return tween;				
	}
	public static TweenColor ColorTo(GameObject tweenObject, Color changeInColor , float duration, float delay, TweenType tweenType)
	{
		TweenColor tween = new GameObject().AddComponent<TweenColor>();
		tween.mActionType = ActionType.COLORTO;
		
		tween.ColorTo(tweenObject, changeInColor, duration, delay, tweenType);
		
		return tween;				
	}
	public static TweenColor ColorFrom(GameObject tweenObject, Color changeInColor , float duration, float delay, TweenType tweenType)
	{
		TweenColor tween = new GameObject().AddComponent<TweenColor>();
		tween.mActionType = ActionType.COLORFROM;
		
		tween.ColorFrom(tweenObject, changeInColor, duration, delay, tweenType);
		
		return tween;				
	}

	/// <summary>
	/// Spawn sets mGameObject itself and gives the items to the component. DoAction later hands the
	/// component's mTweenList to a new TweenSpawn on the target.
	/// </summary>
	public static TweenSpawn Spawn(GameObject tweenObject, params TweenIt[] tweenItems)
	{
		TweenSpawn tween = new GameObject().AddComponent<TweenSpawn>();
		tween.mActionType = ActionType.SPAWN;

		tween.mGameObject = tweenObject;

		tween.Spawn(tweenItems);

		return tween;				
	}

	/// <summary>
	/// Like Spawn, but DoAction starts a TweenSequence on the target with the recorded mTweenList.
	/// </summary>
	public static TweenSequence Sequence(GameObject tweenObject, params TweenIt[] tweenItems)
	{
		TweenSequence tween = new GameObject().AddComponent<TweenSequence>();
		tween.mActionType = ActionType.SEQUENCE;

		tween.mGameObject = tweenObject;

		tween.Sequence(tweenItems);

		return tween;				
	}
	
	/// <summary>
	/// delay is the only timing value. DoAction passes mDelay, not a duration, to the TweenFunc it
	/// starts.
	/// </summary>
	public static TweenFunc CallFunc(GameObject tweenObject, TweenIt.CallFunc func, float delay)
	{
		TweenFunc tween = new GameObject().AddComponent<TweenFunc>();
		tween.mActionType = ActionType.CALLBACK;
		
		tween.mGameObject = tweenObject;

		tween.CallBackFunc(tweenObject, func, delay);		
		
		return tween;				
	}

    /// <summary>
    /// Expects a tween built by one of the factories above. It relies on mGameObject, mActionType
    /// and the recorded values, and ends by destroying tween.gameObject, which is the carrier.
    /// </summary>
    public static void DoAction(TweenIt tween)
    {
        GameObject tweenObject = tween.mGameObject;

		// Read once for all cases. The SPAWN, SEQUENCE and CALLBACK branches ignore duration and
		// tweenType.
		float duration = tween.mDuration;
		float delay = tween.mDelay;
		TweenType tweenType = tween.mTweenType;

		Vector3 startPosition;
		Vector3 changeInPosition;

		// An action type with no case here adds nothing, yet the carrier is still destroyed below.
		switch (tween.mActionType) {

		case ActionType.MOVEBY:
		case ActionType.MOVETO:
		case ActionType.MOVEFROM:

			startPosition = tween.mStartPosition;
			changeInPosition = tween.mChangeInPosition;

			// The new component is the one AddComponent returns, even when the target already
			// carries a TweenMove.
			TweenMove tweenMove = tweenObject.AddComponent<TweenMove>();

			tweenMove.startAction(tweenObject, startPosition, changeInPosition, duration, delay, tweenType);
			break;

		case ActionType.ROTATEBY:
		case ActionType.ROTATETO:
		case ActionType.ROTATEFROM:

			Vector3 startRotation = tween.mStartRotation;
			Vector3 changeInRotation = tween.mChangeInRotation;

			// Each branch adds a new component instead of reusing one, so two tweens of the same
			// kind on one object each run their own Update.
			TweenRotate tweenRotate = tweenObject.AddComponent<TweenRotate>();
			
			tweenRotate.startAction(tweenObject, startRotation, changeInRotation, duration, delay, tweenType);
			break;


		case ActionType.SCALEBY:
		case ActionType.SCALETO:
		case ActionType.SCALEFROM:
			
			Vector3 startScale = tween.mStartScale;
			Vector3 changeInScale = tween.mChangeInScale;



			TweenScale tweenScale = tweenObject.AddComponent<TweenScale>();
			
			tweenScale.startAction(tweenObject, startScale, changeInScale, duration, delay, tweenType);
			break;
		
		
		case ActionType.COLORBY:
		case ActionType.COLORTO:
		case ActionType.COLORFROM:
			
			Color startColor = tween.mStartColor;
			Color changeInColor = tween.mChangeInColor;

			TweenColor tweenColor = tweenObject.AddComponent<TweenColor>();
			
			tweenColor.startAction(tweenObject, startColor, changeInColor, duration, delay, tweenType);
			break;

		case ActionType.SPAWN:
			TweenSpawn tweenSpawn = tweenObject.AddComponent<TweenSpawn>();
			tweenSpawn.startAction(tween.mTweenList);
			break;
			
		case ActionType.SEQUENCE:
			TweenSequence tweenSequence = tweenObject.AddComponent<TweenSequence>();
			tweenSequence.startAction(tween.mTweenList);
			break;
			
		case ActionType.CALLBACK:

			TweenFunc tweenCallback = tweenObject.AddComponent<TweenFunc>();
			tweenCallback.startAction(tweenObject, tween.mFunc, tween.mDelay);
			break;
		}

		// Only the carrier object is destroyed here. The component just added to the target
		// removes itself through OnActionComplete when it finishes, as TweenColor and TweenFunc
		// do.
		Destroy(tween.gameObject);		
	}
}
