/*
 * Routes multiplayer messages through AppWarpHandler and tracks each player's game status. Awake
 * registers the static instance and broadcasts WAITING_FOR_PLAYER under the key GameStatus. A
 * received player message with that key updates the sender's status and re-broadcasts it only if
 * it changed; any other message type goes to the handler that AppWarpHandler returns for the
 * message's class type.
 */
using UnityEngine;

public class ValnorexNetworkGameManager : MonoBehaviour, IValnorexMultiplayer
{
    static ValnorexNetworkGameManager mGameManager;

    public static ValnorexNetworkGameManager pInstance
    {
        get { return mGameManager; }
    }

    public virtual void Awake()
    {
        mGameManager = this;

        // Uses the overload without a receiver; GetType gives the runtime subclass, not this base
        // class.
        SendMessage(ValnorexMultiplayerGameStatus.WAITING_FOR_PLAYER.ToString(), "GameStatus", MsgType.PLAYER_MSG, GetType());
    }

    // Use this for initialization
    public virtual void Start()
    {
    }

    // Update is called once per frame
    public virtual void Update()
    {      
    }

    public virtual void SendMessage(string data, string key, MsgType type, System.Type sysType)
    {
        AppWarpHandler.Instance.SendMessage(data, key, type, sysType);
    }

    public virtual void SendMessage(string receiver, string data, string key, MsgType type, System.Type sysType)
    {
        AppWarpHandler.Instance.SendMessage(receiver, data, key, type, sysType);
    }

    public virtual void OnRecieveMessage(string sender, MsgData msgData)
    {
        if (msgData.mType == MsgType.PLAYER_MSG)
        {
            // Player messages with any other key are dropped.
            if (msgData.mMsgKey == "GameStatus")
            {
                ValnorexPlayer player = AppWarpHandler.Instance.GetPlayer(sender);

                ValnorexMultiplayerGameStatus prevStatus = player.pGameStatus;

                player.pGameStatus = ValnorexUtility.ParseEnum<ValnorexMultiplayerGameStatus>(msgData.msgData);

                // An unchanged status is not sent again.
                if(player.pGameStatus != prevStatus)
                {
                    SendMessage(player.pGameStatus.ToString(), "GameStatus", MsgType.PLAYER_MSG, GetType());     
                }
            }
        }
        else
        {
            IValnorexMultiplayer gameManager = AppWarpHandler.Instance.GetMultiplayerClassObject(msgData.mClassType);

            gameManager.OnRecieveMessage(sender, msgData);
        }        
    }
}
