/*
 * Stores the first awakened instance of each derived type in a static property and removes the
 * component from any later duplicate.
 */
using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour
    where T : SingletonBehaviour<T>
{
    public static T instance { get; protected set; }

    void Awake()
    {
        if (instance == null || instance == this)
            instance = (T)this;
        else
            Destroy(this);
    }
}
