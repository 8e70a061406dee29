using System;
using UnityEngine;


public static class MethodExtensionForUnity
{
    /// <summary>
    /// Get Component, if the component doesn't exit, add it first
    /// </summary>
    public static T GetOrAddComponent<T>(this Component child, bool set_enable = false) where T : Component
    {
        T result = child.GetComponent<T>();
        if (result == null)
        {
            result = child.gameObject.AddComponent<T>();
        }
        if (set_enable && result is Behaviour behaviour)
        {
            behaviour.enabled = true;
        }
        return result;
    }
    /// <summary>
    /// 获取组件，如果没有相应组件,给这个物体添加该组件
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T result = go.transform.GetComponent<T>();
        if (result == null)
        {

            result = go.AddComponent<T>();
        }
        if (result is Behaviour behaviour)
        {
            behaviour.enabled = true;
        }
        return result;
    }
    /// <summary>
    /// Walk all children and their children node, do some action
    /// </summary>
    static public void walk(this GameObject o, Action<GameObject> f)
    {
        f(o);
        int count = o.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            o.transform.GetChild(i).gameObject.walk(f);
        }
    }

}
