/*
 * Shared game constants: the shape enum, the fixed size of the death screenshot, layer and support
 * strings, and two helpers that flip or randomly pick a shape type.
 */
using UnityEngine;

public class ETCConstants
{
	public enum ShapeType
	{
		None,
		Square,
		Triangle,
	}
	public static UnityEngine.Vector2 ScreenShotSize = new UnityEngine.Vector2(1120f, 912f);

	// App
	public const string APP_ID = "com.obnorio.ETCLiteAll";
	public const string LayerShape = "Shape";
	public const string LayerPlayer = "Player";
	public const string LayerPlanet = "Planet";
	public const string SUPPORT_EMAIL_ADDRESS = "support@helpdesk.example";
	public const string SUPPORT_EMAIL_SUBJECT = "Glob Trotters Support and Feedback";
	public const string SUPPORT_EMAIL_BODY = "We love to hear from you! Please describe any problems you're having, or any feedback you'd like to give.";
	/// <summary>
	/// Only Square maps to Triangle; Triangle and None both map to Square.
	/// </summary>
	public static ShapeType ReverseType(ShapeType type)
	{
		return type == ShapeType.Square ? ShapeType.Triangle: ShapeType.Square;
	}
	public static ShapeType RandomType()
	{
		// PYMath.RandomInt gets the integer values of Square and Triangle; any result other than
		// Square's value gives Triangle, so None is never returned.
		return PYMath.RandomInt(((int)ShapeType.Square), ((int)ShapeType.Triangle)) == ((int)ShapeType.Square) ? ShapeType.Square: ShapeType.Triangle;
	}
}
