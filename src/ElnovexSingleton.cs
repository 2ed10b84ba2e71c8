/*
 * Generic scene singleton. instance lazily searches the scene with FindObjectOfType when nothing
 * is cached, and Awake registers the first object.
 */
using UnityEngine;

public class ElnovexSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T instance
	{
        get {
            if(_instance == null)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                {
                    Debug.LogError("No active " + typeof(T).Name + " object found in this scene!");
                }
            }
            return _instance;
        }
	}

    protected virtual void Awake() 
	{
	    // A second object only logs an error. It is not destroyed, and the first stays registered.
	    if(_instance != null && _instance != this as T)
        {
            Debug.LogError("Multiple " + typeof(T).Name + " objects found in this scene!");
        }
        else
        {
		    _instance = this as T;
        }
	}
}
