using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leaderboard screen: fetches the board for the local user and fills one row per entry from the
/// template (children 0, 1 and 2 are the name, points and level texts), plus the player's own place.
/// </summary>
public class UILeaderboard : MonoBehaviour
{
	public GameObject _RowTemplate;
	public Text _PlayerRank;

	void Start()
	{
		WebServiceGetLeaderboard request = new WebServiceGetLeaderboard();
		request.GetLeaderboard(WsWebServiceType.WS_GET_LEADERBOARD, GlobalContext.mUserId, WebServiceCallback);
		StartCoroutine(request.DoGet());
	}

	void WebServiceCallback(WsWebServiceType type, WsWebServiceSuccessType successType, string data, object userData)
	{
		if (successType == WsWebServiceSuccessType.WS_SUCCESS && type == WsWebServiceType.WS_GET_LEADERBOARD)
		{
			Leaderboard leaderboard = ValnorexUtility.DesrializeXML<Leaderboard>(data);
			LeaderboardData[] entries = leaderboard.mLeaderboardInfo.mLeaderboardData;
			for (int i = 0; i < entries.Length; i++)
			{
				GameObject row = (GameObject)Instantiate(_RowTemplate);
				row.SetActive(true);
				row.transform.SetParent(_RowTemplate.transform.parent);
				row.transform.localScale = Vector3.one;
				row.transform.GetChild(0).GetComponent<Text>().text = entries[i].mName;
				row.transform.GetChild(1).GetComponent<Text>().text = entries[i].mPoints.ToString();
				row.transform.GetChild(2).GetComponent<Text>().text = "Lv " + entries[i].mLevel;
			}
			_PlayerRank.text = leaderboard.mRank.ToString();
		}
	}

	public void OnClickBackButton()
	{
		AudioManager.pAudioManager.OnBtnClick();
		ScreenManager.Instance.LoadScreen("PfUIMainMenu");
		Destroy(gameObject);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnClickBackButton();
		}
	}
}
