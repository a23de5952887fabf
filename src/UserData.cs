/*
 * Maps the server's XML Response element, with its status and userid, into two string fields.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

[Serializable]
[XmlRoot(ElementName="Response")]
public class UserData
{
	[XmlElement(ElementName="status")]
	public string mStatus;
	
	[XmlElement(ElementName="userid")]
	public string mID;
}
