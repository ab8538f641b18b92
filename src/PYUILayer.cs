/*
 * Data holder for a UI layer: objects by name, a serialized list and an enabled flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class PYUILayer : MonoBehaviour
{
    public Dictionary<string, GameObject> dict = new Dictionary<string, GameObject>();

    [SerializeField]
    public List<GameObject> list = new List<GameObject>();

    public bool isEnabled = true;
}
