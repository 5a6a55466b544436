/*
 * On Awake, raises the static OnMenuLoaded event with the object's name, then runs the OnAwake
 * hook that subclasses override.
 */
using System;
using UnityEngine;

public class BaseMenu : MonoBehaviour
{
    public static event Action<string> OnMenuLoaded;

    protected virtual void Awake()
    {
        if (OnMenuLoaded != null)
            OnMenuLoaded(name);

        OnAwake();
    }

    protected virtual void OnAwake()
    {

    }
}
