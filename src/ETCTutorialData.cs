/*
 * One tutorial row: the expected shape type, the step's action component, and the hand hint flag
 * and text.
 */
using UnityEngine;

public class ETCTutorialData : ETCData
{
	public ETCConstants.ShapeType type = ETCConstants.ShapeType.None;
	public ETCTutorialAction action;
	public bool isHandEnabled;
	public string handText;
}
