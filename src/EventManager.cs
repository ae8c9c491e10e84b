/*
 * Shared asset that relays sight events, so every component referencing this one asset reaches the
 * same subscribers.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "EventManager", menuName = "ScriptableObjects/EventManager")]
public class EventManager : ScriptableObject
{
    public event Action<ObjectDataHolder> OnSawSomething;
    public event Action OnNotSeeSomething;

    public void SawSomething(ObjectDataHolder data)
    {
        // With no subscribers, the null check makes raising the event a no-op.
        OnSawSomething?.Invoke(data);
    }

    public void NotSeeSomething()
    {
        OnNotSeeSomething?.Invoke();
    }
}
