using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The profile as parsed from a "Response" XML document. The fields marked XmlIgnore are filled on
/// the client.
/// </summary>
[Serializable]
[XmlRoot(ElementName="Response")]
public class UserProfile
{
	[XmlElement(ElementName="status")]
	public string mStatus;
	
	[XmlElement(ElementName="userdata")]
	public ProfileData mProfileData;

	[XmlElement(ElementName="category_data")]
	public CategoryInfo mCategoryInfo;

	[XmlIgnore]
	public Sprite mUserImage;

	//mLocal will be true only if this is local user's profile(i.e. who has logged in this device)
	[XmlIgnore]
	public bool mLocal = false;

	[XmlIgnore]
	public string mFBId;
}
