using UnityEngine;

/// <summary>
/// Base of a scene component that exists once: T.Instance (or MonoSingleton&lt;T&gt;.Instance) is
/// the component, set when it wakes. A subclass with its own Awake overrides this one and calls
/// base.Awake().
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    public static T Instance;

    protected virtual void Awake()
    {
        Instance = (T)this;
    }
}
