using UnityEngine.UI;

/// <summary>
/// Fills the level Image's fillAmount.
/// </summary>
public class LevelBarAnim : BarAnim
{
	protected override float pValue
	{
		get { return GetComponent<Image>().fillAmount; }
		set { GetComponent<Image>().fillAmount = value; }
	}
}
