/*
 * Gift record that uses only the common ETCData fields and adds none.
 */
using UnityEngine;

public class ETCGiftData : ETCData
{
}
