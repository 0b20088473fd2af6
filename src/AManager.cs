/*
 * Singleton base for managers: getInstance returns the first instance to run Awake, and later
 * duplicates destroy their GameObject. Before any Awake it returns null.
 */
using UnityEngine;

public abstract class AManager<T> : MonoBehaviour
	where T : AManager<T>
{
	private static T instance;

    protected AManager()
    {
    }

    public static T getInstance()
    {
        return instance;
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
        }
        else if (instance != this as T)
        {
            Destroy(this.gameObject);
        }
    }
}
