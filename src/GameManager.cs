/*
 * Keeps one GameManager: the first to wake becomes the singleton, and later copies destroy their
 * whole GameObject.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    //singalton
    private static GameManager _Singleton;
    public static GameManager Singleton => _Singleton;

    void Awake()
    {
        if (_Singleton != null && _Singleton != this)
            Destroy(gameObject);
        else
            _Singleton = this;
    }
}
