public static class MathUtils {
	/// <summary>
	/// Remainder that is never negative: Mod(-1, 10) is 9.
	/// </summary>
	public static int Mod(int a, int m) {
		int r = a % m;
		return r < 0 ? r + m : r;
	}

	public static float Mod(float a, float m) {
		float r = a % m;
		return r < 0 ? r + m : r;
	}
}
