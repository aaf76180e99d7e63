/// <summary>
/// Ten lowercase color names, valued 0 through 9 in declared order.
/// </summary>
public enum GoogleMapColor
{
	green,
	purple,
	yellow,
	blue,
	gray,
	orange,
	red,
	white,
	black,
	brown
}
