/// <summary>
/// Penner's cubic easing: t time, b start value, c change, d duration.
/// Past d the value keeps growing beyond b + c; a duration of zero or less is already done.
/// </summary>
public static class Cubic
{
	public static double EaseIn(double t, double b, double c, double d)
	{
		if(d <= 0) return b + c;
		t /= d;
		return c * t * t * t + b;
	}
	
	public static double EaseOut(double t, double b, double c, double d)
	{
		if(d <= 0) return b + c;
		t = t / d - 1;
		return c * (t * t * t + 1) + b;
	}
	
	public static double EaseInOut(double t, double b, double c, double d)
	{
		if(d <= 0) return b + c;
		t /= d / 2;
		if(t < 1)
		{
			return c / 2 * t * t * t + b;
		}
		t -= 2;
		return c / 2 * (t * t * t + 2) + b;
	}
}
