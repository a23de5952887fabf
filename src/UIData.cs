using UnityEngine.UI;

/// <summary>
/// One badge slot: the badge title it shows, its image and its title text.
/// </summary>
[System.Serializable]
public class StarsTitle
{
	public string _StarsTitle;
	public Image _StarsImage;
	public Text _StarsTitleText;
}

[System.Serializable]
public class CategoryButtonData
{
	public Button _Button;
	public string _CategoryDesc;
}
