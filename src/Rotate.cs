using UnityEngine;

/// <summary>
/// Turns its object while enabled, e.g. the opponent picture while matchmaking waits.
/// </summary>
public class Rotate : MonoBehaviour
{
	public float _DegreesPerSecond = 180f;

	void Update()
	{
		transform.localEulerAngles = transform.localEulerAngles - new Vector3(0f, 0f, _DegreesPerSecond * Time.deltaTime);
	}
}
