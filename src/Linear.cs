/// <summary>
/// Penner's linear easing: t time, b start value, c change, d duration.
/// A duration of zero or less is already done.
/// </summary>
public static class Linear
{
	public static double EaseNone(double t, double b, double c, double d)
	{
		if(d <= 0) return b + c;
		return c * t / d + b;
	}
}
