/// <summary>
/// Three global int enums whose first members, NODE, ONCE and AUTO, are 0.
/// </summary>
public enum eOrientationMode : int
{
	NODE,
	TANGENT
}

public enum eWrapMode : int
{
	ONCE,
	LOOP
}

public enum eEndPointsMode : int {
	AUTO,
	AUTOCLOSED,
	EXPLICIT
}
