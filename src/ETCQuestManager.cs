/*
 * A MonoBehaviour with no members; it adds no behaviour of its own.
 */
using UnityEngine;
using SimpleJSON;

public class ETCQuestManager : MonoBehaviour
{
}
