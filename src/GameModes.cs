/*
 * Asset holding game-mode names and pictures, loaded from a Resources asset named GameModes on
 * first Instance access and cached; Instance is null if no such asset exists.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "GameModes", order = 1)]

public class GameModes : ScriptableObject
{
    private static GameModes mInstance;

    public static GameModes Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = Resources.Load("GameModes") as GameModes;
            }

            return mInstance;

        }
    }

    public string[] _Mode_Name;
    public Sprite[] _Mode_Pic;

}
