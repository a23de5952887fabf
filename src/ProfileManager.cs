/*
 * Keeps user profiles in memory behind a lazily created singleton; lookups go by list index, or by
 * mLocal, returning the first profile whose flag matches or null when none does.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class ProfileManager 
{
	private List<UserProfile> mProfiles = new List<UserProfile>();
	private static ProfileManager mProfileManager = null;
	
	private ProfileManager()
    {}
	
	public static ProfileManager GetInstance () 
	{
		if(mProfileManager == null)
		{
			mProfileManager = new ProfileManager();
		}
		return mProfileManager;
	}
	
	/// <summary>
	/// An index outside the list throws, as List indexing does.
	/// </summary>
	public UserProfile GetProfile(int i)
	{
		return mProfiles[i];
	}
	
	public UserProfile GetProfile(bool localProfile)
	{
		for(int i = 0; i < mProfiles.Count; i++)
		{
			if(mProfiles[i].mLocal == localProfile)
			{
				return mProfiles[i];
			}
		}
		return null;
	}

	public void GetProfileDataFromServer()
	{
	}

	public void AddProfileData(UserProfile profile)
	{
		mProfiles.Add(profile);
	}
	
	public void RemoveProfileData(UserProfile profile)
	{
		mProfiles.Remove(profile);
	}
}
