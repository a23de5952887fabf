/*
 * Holds the method name a dialog button sends to its caller when clicked.
 */
using UnityEngine;

public class DialogBoxBtn : MonoBehaviour {

	public string MethodName;
}
