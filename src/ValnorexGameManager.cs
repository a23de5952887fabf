using UnityEngine;

/// <summary>
/// Game-specific manager. Every override just forwards to ValnorexNetworkGameManager, and pScoreData
/// only holds a ScoreResult set elsewhere.
/// </summary>
public class ValnorexGameManager : ValnorexNetworkGameManager
{
    ScoreResult mScoreData;

    public ScoreResult pScoreData
    {
        get { return mScoreData; }
        set { mScoreData = value; }
    }

    public override void Awake()
    {
        base.Awake();
    }
    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
    }

    public override void SendMessage(string receiver, string data, string key, MsgType msgType, System.Type type)
    {
        base.SendMessage(receiver, data, key, msgType, type);
    }

    public override void OnRecieveMessage(string sender, MsgData msgData)
    {
        base.OnRecieveMessage(sender, msgData);
    }
}
