/*
 * Plays one music track and any number of sound effects, each from a fresh clone of a template
 * object carrying ValnorexSfx. Awake registers the static instance, loads saved volumes from
 * PlayerPrefs and starts the music. The volume setters store the level and push it to live
 * sources, and new sources take the stored level when they are created. Volumes are written back
 * only when SaveVolumeSettings is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager :  MonoBehaviour {

	public string _MusicVolumeString = "MusicVolume";
	public string _SfxVolumeString = "SfxVolume";
	public GameObject _TemplateAudioSource;
	public AudioClip _ButtonClick;
	public AudioClip _Music;

	/// <summary>
	/// Set in Awake; it stays null until then, and the last instance to wake replaces it.
	/// </summary>
	private static AudioManager mAudioManager;

	ValnorexSfx mMusicSource;

	List<ValnorexSfx> mSfxSources = new List<ValnorexSfx>();


	float mMusicVolume;
	float mSfxVolume;

	public float pMusicVolume
	{
		get { return mMusicVolume; }
	}

	public float pSfxVolume
	{
		get { return mSfxVolume; }
	}

	public static AudioManager pAudioManager
	{
		get { return mAudioManager; }
	}

	void Awake()
	{			
		DontDestroyOnLoad (gameObject);
		mAudioManager = this;

		LoadVolumeSettings ();
		// mMusicSource is still null here, so this only stores the value; PlayMusic below applies
		// it.
		SetMusicVolume (pMusicVolume);
		SetSfxVolume (pSfxVolume);

        PlayMusic(_Music, true);
    }

    //SFX
    public ValnorexSfx AddSound(AudioClip audioClip, bool looping = false)
    {
        GameObject obj =  Instantiate(_TemplateAudioSource) as GameObject;
        obj.SetActive(true);

		// ValnorexSfx.Start has not run yet at this point, so _AudioSource must already be assigned on
		// the template.
		ValnorexSfx sfx = obj.GetComponent<ValnorexSfx> ();
		sfx.SetVolume (pSfxVolume);
        sfx.Play(audioClip, looping);
        // Tracked so that SetSfxVolume reaches it; ValnorexSfx calls RemoveSound on itself once
        // playback stops.
        mSfxSources.Add(sfx);

        return sfx;
    }

	public void RemoveSound(ValnorexSfx sfx)
	{
		if (sfx != null && sfx.gameObject != null)
		{
			Destroy(sfx.gameObject);
		}

		// The list entry is removed even when the object is null or already destroyed.
		mSfxSources.Remove (sfx);
	}

	public void PlayMusic(AudioClip audioClip, bool looping)
	{
		if (mMusicSource != null)
		{
			// Only one music source exists at a time, and it is not in mSfxSources, so
			// SetSfxVolume never changes music volume.
			Destroy(mMusicSource.gameObject);
		}
		GameObject obj =  Instantiate(_TemplateAudioSource) as GameObject;
		obj.SetActive(true);
		mMusicSource = obj.GetComponent<ValnorexSfx> ();
		mMusicSource.SetVolume (pMusicVolume);
		mMusicSource.Play(audioClip, looping);
	}

	public void StopMusic()
	{
		mMusicSource.Stop ();
	}

	public void SetMusicVolume(float volume)
	{
		mMusicVolume = volume;

		if (mMusicSource != null)
		{
			mMusicSource.SetVolume (volume);
		}
	}

	public void SetSfxVolume(float volume)
	{		
		mSfxVolume = volume;

        for (int i = 0; i < mSfxSources.Count; ++i)
        {
            ValnorexSfx sfx = mSfxSources[i];
            sfx.SetVolume(volume);
        }
    }

    public void OnBtnClick()
    {
        AddSound(_ButtonClick);
    }

    public void LoadVolumeSettings()
	{
		// Both volumes default to 1.0 when nothing has been saved.
		mMusicVolume = PlayerPrefs.GetFloat (_MusicVolumeString, 1.0f);
		mSfxVolume = PlayerPrefs.GetFloat (_SfxVolumeString, 1.0f);
	}

	public void SaveVolumeSettings()
	{
		PlayerPrefs.SetFloat (_MusicVolumeString, mMusicVolume);
		PlayerPrefs.SetFloat (_SfxVolumeString, mSfxVolume);
	}
}
