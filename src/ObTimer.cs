/*
 * Counts elapsed seconds up from zero while started, at half speed when SlowTimer is on, and plays
 * a time-up sound and stops once _MaxTimeInSeconds is reached. RestartTimer resets and starts,
 * StartTimer resumes from the current value, and StopTimer pauses.
 */
using UnityEngine;

public class ObTimer : MonoBehaviour
{
    public int _MaxTimeInSeconds;

    public AudioClip _TimeUp;

    float mCurrentTime;

    bool mStarted;
    
    bool mSlowTimer;

    public float pCurrentTime
    {
        get { return mCurrentTime; }
        set { mCurrentTime = value; }
    }

    public int pCurrentTimeInMilliSeconds
    {
        // The value is truncated: 1.2345 s gives 1234 ms.
        get { return (int)(mCurrentTime * 1000); }
    }

    public void Update()
    {
        if(mStarted)
        {
            if(mSlowTimer)
            {
                // At half rate, 10 real seconds add 5 to the timer.
                mCurrentTime += Time.deltaTime / 2;
            }
            else
            {
                mCurrentTime += Time.deltaTime;
            }
        
            // The time is not clamped, so it can pass the limit by up to one frame's delta.
            if (mCurrentTime >= _MaxTimeInSeconds)
            {
                AudioManager.pAudioManager.AddSound(_TimeUp);
                mStarted = false;
            }
        }
    }

    public void RestartTimer()
    {
        mCurrentTime = 0.0f;
        mStarted = true;
    }

    public void StopTimer()
    {
        if(gameObject != null)
        {
        }
        mStarted = false;
    }

    public void StartTimer()
    {
        mStarted = true;
    }

    public bool SlowTimer
    {
        get { return mSlowTimer; }
        set { mSlowTimer = value; }
    }
}
