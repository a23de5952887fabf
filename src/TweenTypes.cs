/*
 * Defines the data that describes tweens set up in the editor: one enum of easing curves, one of
 * action kinds (move, rotate, scale and colour, each in BY, TO and FROM forms, plus SPAWN,
 * SEQUENCE and CALLBACK), and a serializable Action entry. Each Action pairs one kind with start
 * and end vectors, start and end colours, a duration, a delay and a curve. Because Action is
 * marked [System.Serializable], Unity stores these public fields with the prefab that holds the
 * list.
 */
using UnityEngine;

/// <summary>
/// The easing curves TweenIt.ApplyTween knows.
/// </summary>
public enum TweenType
{
	LINEAR,
	EASE_IN_QUDRATIC, EASE_OUT_QUADRATIC, EASE_IN_OUT_QUADRATIC,
	EASE_IN_CUBIC, EASE_OUT_CUBIC, EASE_IN_OUT_CUBIC,
	EASE_IN_QUARTIC, EASE_OUT_QUARTIC, EASE_IN_OUT_QUARTIC,
	EASE_IN_QUINTIC, EASE_OUT_QUINTIC, EASE_IN_OUT_QUINTIC,
	EASE_IN_SINIUSOIDAL, EASE_OUT_SINIUSOIDAL, EASE_IN_OUT_SINIUSOIDAL,
	EASE_IN_EXPONENTIAL, EASE_OUT_EXPONENTIAL, EASE_IN_OUT_EXPONENTIAL,
	EASE_IN_CIRCULAR, EASE_OUT_CIRCULAR, EASE_IN_OUT_CIRCULAR,
	EASE_IN_ELASTIC, EASE_OUT_ELASTIC, EASE_IN_OUT_ELASTIC,
	EASE_IN_BACK, EASE_OUT_BACK, EASE_IN_OUT_BACK,
	EASE_IN_BOUNCE, EASE_OUT_BOUNCE,
}

public enum ActionType
{
	MOVEBY, MOVETO, MOVEFROM,
	ROTATEBY, ROTATETO, ROTATEFROM,
	SCALEBY, SCALETO, SCALEFROM,
	COLORBY, COLORTO, COLORFROM,
	SPAWN, SEQUENCE, CALLBACK,
}

/// <summary>
/// One entry of Tweener._ActionList, as set on the prefab.
/// </summary>
[System.Serializable]
public class Action
{
	public ActionType _ActionType;
	public Vector3 _StartPt;
	public Vector3 _EndPt;
	public Color _StartColor;
	public Color _EndColor;
	public float _Time;
	public float _Delay;
	public TweenType _tweenType;
}
