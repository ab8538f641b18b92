/*
 * Keeps the first instance of T that runs Awake in a static field, and destroys the GameObjects of
 * later duplicates.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour
  where T : MonoBehaviour
{
  public static T instance;

  public virtual void Awake()
  {
    if (instance)
    {
      DestroyObject(gameObject);
    }
    else
    {
      instance = this as T;
    }
  }
}
