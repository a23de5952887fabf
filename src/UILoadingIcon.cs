using UnityEngine;
using UnityEngine.EventSystems;

public class UILoadingIcon : MonoBehaviour
{
    /// <summary>
    /// Disables the current EventSystem so no UI input is handled while the icon shows.
    /// </summary>
    void Start()
    {
        EventSystem eventSystem = EventSystem.current;
        eventSystem.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        EventSystem eventSystem = EventSystem.current;
        eventSystem.gameObject.SetActive(true);
    }
}
