using UnityEngine;

public static class ComponentExtensions
{
    /// <summary>
    /// The T already on the component's GameObject, else a new one added to it.
    /// </summary>
    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        T existing = component.GetComponent<T>();
        if (existing == null)
        {
            existing = component.gameObject.AddComponent<T>();
        }
        return existing;
    }
}
