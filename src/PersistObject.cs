using UnityEngine;

/// <summary>
/// Keeps its object alive through scene loads (the persist flags, the commander data, the console).
/// </summary>
public class PersistObject : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
