/*
 * Character record adding a 1-based position, set, lottery flag, sound and selection fields.
 */
using UnityEngine;

public class ETCCharacterData : ETCData
{
	public int index;
	public int set;
	public bool isLotteryItem;
	public string sound;
  public string select_icon;
  public string select_callback;
}
