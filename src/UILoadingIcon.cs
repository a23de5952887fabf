using UnityEngine;
using UnityEngine.EventSystems;

public class UILoadingIcon : MonoBehaviour
{
    // Kept, since EventSystem.current is cleared while the event system is disabled.
    EventSystem eventSystem;

    /// <summary>
    /// Disables the current EventSystem so no UI input is handled while the icon shows.
    /// </summary>
    void Start()
    {
        eventSystem = EventSystem.current;
        eventSystem.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        eventSystem.gameObject.SetActive(true);
    }
}
