/*
 * Quest record carrying only the shared ETCData fields.
 */
using UnityEngine;

public class ETCQuestData : ETCData
{
}
