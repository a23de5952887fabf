/*
 * Keeps one scene-wide instance and spawns prefabs chosen by name from an inspector-filled list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenManager : MonoBehaviour {
    public List<GameObject> _ScreenList;
    static ScreenManager mInstance;

	// Use this for initialization
	void Awake () 
    {
        mInstance = this;
	}
	
	public static ScreenManager Instance
	{
		get
		{
			return mInstance;
		}
	}

	public GameObject LoadScreen(string screenName)
	{
		GameObject spawnedObject = null;

		for (int i = 0; i < _ScreenList.Count; i++)
		{
			// Every matching entry is instantiated and the last copy is returned; with no match,
			// the result stays null.
			if (_ScreenList[i].name == screenName)
			{
				spawnedObject = GameObject.Instantiate(_ScreenList[i]);
			}
		}

		return spawnedObject;
	}
}
