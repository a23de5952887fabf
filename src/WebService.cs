using UnityEngine;
/// <summary>
/// Empty component with no behaviour.
/// </summary>
public class WebService : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
