/*
 * Demonstrates the tween API on this object. It builds a move, a scale, a rotation, a move back
 * and a callback, groups them with Tween.Sequence and starts them with Tween.DoAction.
 */
using UnityEngine;

public class TestTween : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		TweenMove tweenMoveTo = Tween.MoveTo (gameObject, new Vector3 (3, 0, 0), 1, 1, TweenType.EASE_OUT_ELASTIC);
		TweenScale scaleTo = Tween.ScaleTo (gameObject,new Vector3(0.5f,0.5f,0.5f),1, 1, TweenType.EASE_OUT_ELASTIC);
		TweenRotate rotateTo = Tween.RotateTo (gameObject, new Vector3 (0, 0, 1145), 2, 3, TweenType.EASE_OUT_ELASTIC);
		TweenMove tweenMoveToReverse = Tween.MoveTo (gameObject, new Vector3 (-3, 0, 0), 1, 1, TweenType.EASE_OUT_ELASTIC);
		TweenFunc callbackFunc = Tween.CallFunc (gameObject,AfterAllAction, 5);

		// Each argument is a carrier built above; nothing moves until DoAction runs.
		TweenSequence tweenSequence = Tween.Sequence(gameObject, tweenMoveTo, scaleTo, rotateTo, tweenMoveToReverse, callbackFunc);

		Tween.DoAction(tweenSequence);
	}

	public void AfterAllAction()
	{
	}
}
