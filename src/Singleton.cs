using UnityEngine;

/// <summary>
/// Base of the scene managers. Instance is the scene's T, found when first asked and found again after
/// that object was destroyed; when the scene has none, a GameObject named after T is made to carry one,
/// kept across scene loads while IsPersistent is true.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    /// <summary>
    /// One flag per T. Managers that belong to a single scene clear it in their Awake.
    /// </summary>
    public static bool IsPersistent = true;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                {
                    GameObject owner = new GameObject(typeof(T).Name);
                    _instance = owner.AddComponent<T>();

                    // Checked after AddComponent, so an Awake that clears the flag is honoured.
                    if (IsPersistent)
                    {
                        DontDestroyOnLoad(owner);
                    }
                }
            }

            return _instance;
        }
    }
}
