using UnityEngine.UI;

/// <summary>
/// Moves the rank Slider's value.
/// </summary>
public class RankBarAnim : BarAnim
{
	protected override float pValue
	{
		get { return GetComponent<Slider>().value; }
		set { GetComponent<Slider>().value = value; }
	}
}
