/*
 * Polls internet availability every _PollTime seconds and reports changes through
 * mLostInternetConnectionDelegate, passing false when the connection drops and true when it
 * returns. mNoInternet makes each transition report once instead of on every poll. ShowDialog
 * opens at most one connection-lost dialog while mDialogBox still refers to it.
 */
using UnityEngine;

public class ConnectivityManager : MonoBehaviour
{
    public float _PollTime = 2.0f;
    float mTimer;

    GameObject mDialogBox;

    bool mNoInternet;

    public static ConnectivityManager mConnectivityManager;

    public LostInternetConnectionDelegate mLostInternetConnectionDelegate;

    public void Awake()
    {
        mConnectivityManager = this;
    }

    public bool pShowing
    {
        get { return mDialogBox != null; }
    }
    
    void Update ()
    {
        mTimer += Time.deltaTime;

        if(mTimer > _PollTime)
        {
            mTimer = 0;

            if (!ValnorexUtility.HasInternet())
            {
                // The lost state is only recorded when a delegate is set, so a recovery is
                // reported only after a loss was.
                if (mLostInternetConnectionDelegate != null && !mNoInternet)
                {
                    mNoInternet = true;
                    mLostInternetConnectionDelegate(false);
                }
            }
            else
            {
                if (mNoInternet)
                {
                    mNoInternet = false;
                    mLostInternetConnectionDelegate(true);
                }
            }
        }
    }
  
    public void ShowDialog(string buttonName, string callback, GameObject inObject)
    {
        if (mDialogBox == null)
        {
            mDialogBox = DialogBox.Show("Connection lost. Please check your connection and try again.", new object[] { buttonName,
            callback, inObject });
        }
    }
}
