/*
 * Settings screen that mirrors AudioManager's music and effects volumes on two sliders. Start
 * loads the current volumes into the sliders, and each slider handler applies its volume and saves
 * it at once. Back or Escape returns to PfUIMainMenu and destroys this screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISettings : MonoBehaviour
{

    public Slider _Music;
    public Slider _Sfx;

    public float pMusicVolume
    {
        get {
            return _Music.value;
        }
    }
    public float pSoundVolume
    {
        get {
            return _Sfx.value;
        }
    }
    // Use this for initialization
    public void Start()
    {
        _Music.value = AudioManager.pAudioManager.pMusicVolume;
        _Sfx.value = AudioManager.pAudioManager.pSfxVolume;
    }
    public void OnClickBack()
    {
        AudioManager.pAudioManager.OnBtnClick ();
        ScreenManager.Instance.LoadScreen("PfUIMainMenu");
        Destroy (gameObject);
    }

    public void OnSliderMusicValueChanged()
    {
        // Applies the new volume before saving, so SaveVolumeSettings stores the value just set.
        AudioManager.pAudioManager.SetMusicVolume (pMusicVolume);
        AudioManager.pAudioManager.SaveVolumeSettings ();
    }

    public void OnSliderSfxValueChanged()
    {
        AudioManager.pAudioManager.SetSfxVolume (pSoundVolume);
        AudioManager.pAudioManager.SaveVolumeSettings ();
    }

    void Update()
    {
        if(Input.GetKeyDown (KeyCode.Escape))
        {
            OnClickBack ();
        }
    }
}
