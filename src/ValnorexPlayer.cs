/*
 * Holds one network player's state: whether it is local, its user ID, game status, score, count of
 * correct answers and two power-up flags. The properties are plain get and set with no checks.
 * ValnorexNetworkGameManager reads and writes pGameStatus when a GameStatus message arrives.
 */
using UnityEngine;

public class ValnorexPlayer : MonoBehaviour, IValnorexNetworkPlayer
{
    bool mIsLocal;
    string mUserID;
    bool mIsHost;

    ValnorexMultiplayerGameStatus mPlayerStatus;

    int mScore;
    int mNoofCorrectAnswers;

    bool mPowerUpCut;
    bool mPowerUpTime;

    public bool pIsLocal
    {
        get { return mIsLocal; }
        set { mIsLocal = value; }
    }

    public string pUserID
    {
        get { return mUserID; }
        set { mUserID = value; }
    }

    /// <summary>
    /// Set both here on receipt and by ValnorexNetworkGameManager when it handles a GameStatus
    /// message.
    /// </summary>
    public ValnorexMultiplayerGameStatus pGameStatus
    {
        get { return mPlayerStatus; }
        set { mPlayerStatus = value; }
    }

    public int pScore
    {
        get { return mScore; }
        set { mScore = value; }
    }

    public int pNoOfCorrectAnswers
    {
        get { return mNoofCorrectAnswers; }
        set { mNoofCorrectAnswers = value; }
    }

    public bool pPowerUpCut
    {
        get { return mPowerUpCut; }
        set { mPowerUpCut = value; }
    }

    public bool pPowerUpTime
    {
        get { return mPowerUpTime; }
        set { mPowerUpTime = value; }
    }

    // Use this for initialization
    void Awake()
    {
              
    }

    public void SendMessage(string receiver, MsgData data)
    {
    }

    /// <summary>
    /// Every message reaching this player is parsed as a ValnorexMultiplayerGameStatus name, whatever its key
    /// or type.
    /// </summary>
    public void OnRecieveMessage(string sender, MsgData msgData)
    {
        pGameStatus = ValnorexUtility.ParseEnum<ValnorexMultiplayerGameStatus>(msgData.msgData);
    }
}
