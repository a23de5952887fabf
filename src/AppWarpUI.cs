/*
 * Empty component with no state or behaviour.
 */
using UnityEngine;

public class AppWarpUI : MonoBehaviour {

    public AppWarpUI()
    {

    }

}
