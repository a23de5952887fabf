/*
 * Static helpers for the rest of the game: case-insensitive enum parsing, XML deserialization from
 * a string, a value-to-max ratio, parsing a MsgData's text into numbers or bools with zero/false
 * on failure, a single tracked loading-icon instance, and a reachability check.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public class ValnorexUtility
{
	public static GameObject mLoadingObject;

	public static T DesrializeXML<T>(string data)
	{

		XmlSerializer serializer = new XmlSerializer(typeof(T));
		StringReader reader = new StringReader(data);
		return (T)serializer.Deserialize(reader);
	}
	/// <summary>
	/// A ratio in floating point, e.g. 3 and 4 give 0.75; a max of 0 gives infinity or NaN rather
	/// than throwing.
	/// </summary>
	public static float GetProgressValue(int value, int max)
	{
		return (float)value / (float)max;
	}
	public static T ParseEnum<T>(string value)
	{
		// Case is ignored, so "easy" matches a member named Easy; an unknown name makes Enum.Parse
		// throw.
		return (T)System.Enum.Parse(typeof(T), value, true);
	}
	
	public static short GetShort(MsgData msgData)
	{
		short iValue = 0;
		// TryParse writes the type's default into the out value on failure, so unparsable or null
		// text yields 0.
		short.TryParse(msgData.msgData, out iValue);
		return iValue;
	}
	public static long GetLong(MsgData msgData)
	{
		long iValue = 0;
		long.TryParse(msgData.msgData, out iValue);
		return iValue;
	}
	public static double GetDouble(MsgData msgData)
	{
		double dValue = 0;
		double.TryParse(msgData.msgData, out dValue);
		return dValue;
	}
	public static int GetInteger(MsgData msgData)
	{
		int iValue = 0;
		int.TryParse(msgData.msgData, out iValue);
		return iValue;
	}

	public static float GetFloat(MsgData msgData)
	{
		float fValue = 0;
		float.TryParse(msgData.msgData, out fValue);
		return fValue;
	}

	public static bool GetBool(MsgData msgData)
	{
		bool bValue = false;
		bool.TryParse(msgData.msgData, out bValue);
		return bValue;
	}

	public static void ShowLoadingIcon()
	{
		// Needs ScreenManager.Instance to be awake and a list entry named "PFUILoading"; repeated
		// calls spawn only one icon.
		if (mLoadingObject == null)
		{
			mLoadingObject = ScreenManager.Instance.LoadScreen("PFUILoading");
		}
	}

	public static void DestroyLoadingIcon()
	{
		// Cleared now, since Destroy takes effect only at the end of the frame, so a show in the
		// same frame still creates a new one.
		GameObject.Destroy(mLoadingObject);
		mLoadingObject = null;
	}

    

	public static bool HasInternet()
	{
		// Any carrier or local-network reachability counts as online.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return false;
		}
		return true;
	}
}
