/*
 * Builds tweens from the _ActionList array and launches them on its own GameObject. Start hides
 * the object and schedules LoadActions 0.1 seconds later. LoadActions shows the object again,
 * creates one tween per entry through the Tween helpers, and wraps them all in a spawn.
 */
using UnityEngine;

public class Tweener : MonoBehaviour
{
	public Action[] _ActionList;
	
	// Use this for initialization
	void Start ()
	{
		Invoke("LoadActions", 0.1f);
		gameObject.SetActive(false);
	}

	public void LoadActions()
	{
		gameObject.SetActive(true);
		// The tweens array keeps the entry order. An entry whose type has no case below leaves a
		// null slot.
		TweenIt[] tweens = new TweenIt[_ActionList.Length];
		for (int i=0; i<_ActionList.Length; i++)
		{
			switch (_ActionList[i]._ActionType)
			{
				case ActionType.MOVEBY:
					// Move points are mapped from world space to screen pixels first. Even for
					// MOVEBY, _EndPt is treated as a world point, so the change passed is that
					// point's screen position.
					Vector3 endPt = Camera.main.WorldToScreenPoint(_ActionList[i]._EndPt);
					tweens[i] = Tween.MoveBy(gameObject, endPt, _ActionList[i]._Time, _ActionList[i]._Delay, _ActionList[i]._tweenType);
					break;

				case ActionType.MOVETO:
					// endPt is declared in the MOVEBY case; switch sections share one scope, so it
					// is reused here.
					endPt = Camera.main.WorldToScreenPoint(_ActionList[i]._EndPt);
					tweens[i] = Tween.MoveTo(gameObject, endPt, _ActionList[i]._Time, _ActionList[i]._Delay, _ActionList[i]._tweenType);
					break;

				case ActionType.MOVEFROM:
					Vector3 startPt = Camera.main.WorldToScreenPoint(_ActionList[i]._StartPt);
					tweens[i] = Tween.MoveFrom(gameObject, startPt, _ActionList[i]._Time, _ActionList[i]._Delay, _ActionList[i]._tweenType);
					break;

				case ActionType.SCALEBY:
					// Scale and rotate entries pass _EndPt or _StartPt unchanged, as a scale or as
					// Euler angles.
					tweens[i] = Tween.ScaleBy(gameObject, _ActionList[i]._EndPt, _ActionList[i]._Time, _ActionList[i]._Delay, _ActionList[i]._tweenType);
					break;

				case ActionType.SCALETO:
					tweens[i] = Tween.ScaleTo(gameObject, _ActionList[i]._EndPt, _ActionList[i]._Time, _ActionList[i]._Delay, _ActionList[i]._tweenType);
					break;

				case ActionType.SCALEFROM:
					tweens[i] = Tween.ScaleFrom(gameObject, _ActionList[i]._StartPt, _ActionList[i]._Time, _ActionList[i]._Delay, _ActionList[i]._tweenType);
					break;
					
				case ActionType.ROTATEBY:
					tweens[i] = Tween.RotateBy(gameObject, _ActionList[i]._EndPt, _ActionList[i]._Time, _ActionList[i]._Delay, _ActionList[i]._tweenType);
					break;

				case ActionType.ROTATETO:
					tweens[i] = Tween.RotateTo(gameObject, _ActionList[i]._EndPt, _ActionList[i]._Time, _ActionList[i]._Delay, _ActionList[i]._tweenType);
					break;

				case ActionType.ROTATEFROM:
					tweens[i] = Tween.RotateFrom(gameObject, _ActionList[i]._StartPt, _ActionList[i]._Time, _ActionList[i]._Delay, _ActionList[i]._tweenType);
					break;

				case ActionType.COLORBY:
					tweens[i] = Tween.ColorBy(gameObject, _ActionList[i]._EndColor, _ActionList[i]._Time, _ActionList[i]._Delay, _ActionList[i]._tweenType);
					break;

				case ActionType.COLORTO:
					tweens[i] = Tween.ColorTo(gameObject, _ActionList[i]._EndColor, _ActionList[i]._Time, _ActionList[i]._Delay, _ActionList[i]._tweenType);
					break;

				case ActionType.COLORFROM:
					tweens[i] = Tween.ColorFrom(gameObject, _ActionList[i]._StartColor, _ActionList[i]._Time, _ActionList[i]._Delay, _ActionList[i]._tweenType);
					break;
			}
		}
		// All the tweens go into one TweenSpawn, which is the single object handed to
		// Tween.DoAction.
		TweenSpawn spawn = Tween.Spawn(gameObject, tweens);
		Tween.DoAction(spawn);
	}
}
