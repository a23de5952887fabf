/*
 * Animates a score display by adding _AddScore onto _MinScore in steps of at most 19 per frame,
 * with a tick sound on each step. StartCounter works out the step count and starts the run; when
 * the steps are used up the final total is shown and the component removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObCounter : MonoBehaviour
{
    public int _MinScore;
    public int _AddScore;
    public bool _Run;
    public Text _Text;    
    public AudioClip _ScoreCounter;

    int mUpdateCount;
    int mMaxIncrement = 19;

    public void StartCounter()
    {
        // For _AddScore 45: 45 / 19 is 2 with remainder 7, so there are 3 steps of 19, 19 and 7.
        mUpdateCount = _AddScore / mMaxIncrement;

        if (_AddScore % mMaxIncrement > 0)
        {
            ++mUpdateCount;
        }

        _Run = true;
    }

    void Update()
    {
        if (_Run)
        {
            if (mUpdateCount > 0)
            {
                AudioManager.pAudioManager.AddSound(_ScoreCounter);
                // The last step adds only what is left, so the count never passes the total.
                int step = Mathf.Min(mMaxIncrement, _AddScore);
                _MinScore += step;
                _AddScore -= step;
                --mUpdateCount;
                _Text.text = _MinScore.ToString();
            }
            else
            {
                // After the steps _AddScore is 0, so this only shows the final total.
                _MinScore += _AddScore;
                _Text.text = _MinScore.ToString();
                _Run = false;
                Destroy(this);
            }
        }
    }
}
