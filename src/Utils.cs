/*
 * Small shared helpers: the eight facing directions of units, a shared StringBuilder and cached
 * number strings (to avoid garbage in per-frame texts), a fast square-root estimate, the
 * deterministic random numbers that battles and replays draw (seeded the same on every load so a
 * replay repeats the battle), and string helpers.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public class Utils
{
	// Clockwise from north, so turning by 90 degrees adds 2 (mod 8). Animation arrays are
	// indexed by this value. left/right are the side views (west/east).
	public enum Orientation
	{
		Or_N,
		Or_NE,
		Or_E,
		Or_SE,
		Or_S,
		Or_SW,
		Or_W,
		Or_NW,
		left = Or_W,
		right = Or_E
	}

	// A float and an int at the same address, to work on a float's bits.
	[StructLayout(LayoutKind.Explicit)]
	public struct FloatIntUnion
	{
		[FieldOffset(0)]
		public float f;
		[FieldOffset(0)]
		public int tmp;
	}

	public static readonly StringBuilder sharedSB = new StringBuilder(256);

	// "0", "1", ... "9999"
	public static readonly string[] stringsFrom0ToXXX = createNumberStrings(10000);

	private static int deterministicSeed;

	//---------------------------------------------------------------------------------------------

	private static string[] createNumberStrings(int count) {
		string[] result = new string[count];
		for (int i = 0; i < count; i++) {
			result[i] = i.ToString();
		}
		return result;
	}

	public static StringBuilder Clear(StringBuilder sb) {
		sb.Length = 0;
		return sb;
	}

	public static string convertStringArrayToString(string[] lines) {
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < lines.Length; i++) {
			sb.AppendLine(lines[i]);
		}
		return sb.ToString();
	}

	//---------------------------------------------------------------------------------------------
	// Square root estimate of a squared magnitude (halves the float's exponent).

	public static float fastMagnitude(float sqrMagnitude) {
		if (sqrMagnitude <= 0) {
			return 0;
		}
		FloatIntUnion fiu;
		fiu.tmp = 0;
		fiu.f = sqrMagnitude;
		fiu.tmp -= 1 << 23; /* Remove mantissa */
		fiu.tmp >>= 1; /* Exponent is square root, divide by 2 */
		fiu.tmp += 1 << 29; /* Add offset to restore the exponent bias */
		return fiu.f;
	}

	public static float fastMagnitude(float x, float y) {
		return fastMagnitude(x * x + y * y);
	}

	//---------------------------------------------------------------------------------------------
	// Facing

	// Direction from one cell to another on the grid axes (east is +x, north is +y).
	public static Orientation getOrientation(Point from, Point to) {
		return getOrientation(to.x - from.x, to.y - from.y);
	}

	// Direction from one world position to another (east is right on screen, north is up).
	public static Orientation getOrientation(Vector2 from, Vector2 to) {
		return getOrientation(to.x - from.x, to.y - from.y);
	}

	private static Orientation getOrientation(float dx, float dy) {
		if (dx == 0 && dy == 0) {
			return Orientation.Or_E;
		}
		// angle from north, clockwise, in 45 degree sectors centred on each direction
		double angle = Math.Atan2(dx, dy) * 180.0 / Math.PI;
		if (angle < 0) {
			angle += 360.0;
		}
		int sector = (int)Math.Floor((angle + 22.5) / 45.0) % 8;
		return (Orientation)sector;
	}

	//---------------------------------------------------------------------------------------------
	// Deterministic random numbers (the same seed gives the same sequence)

	public static void initDeterministicRandom(int seed) {
		deterministicSeed = seed;
	}

	// A number in [0, max).
	public static int genNextDeterministicRandNum(int max) {
		deterministicSeed = (int)((deterministicSeed * 1103515245L + 12345L) & 0x7fffffff);
		if (max <= 0) {
			return 0;
		}
		return (deterministicSeed >> 8) % max;
	}

	public static bool randBool() {
		return genNextDeterministicRandNum(2) == 1;
	}

	//---------------------------------------------------------------------------------------------

	// Approximate size in bytes of a value: its own data, and for strings and collections their
	// contents.
	public static int getObjectSize(object obj) {
		if (obj == null) {
			return 0;
		}
		string s = obj as string;
		if (s != null) {
			return s.Length * 2;
		}
		Type type = obj.GetType();
		if (type.IsEnum) {
			return Marshal.SizeOf(Enum.GetUnderlyingType(type));
		}
		if (type.IsPrimitive) {
			return type == typeof(bool) ? 1 : (type == typeof(char) ? 2 : Marshal.SizeOf(type));
		}
		if (obj is decimal) {
			return 16;
		}
		IEnumerable items = obj as IEnumerable;
		if (items != null) {
			int size = 0;
			foreach (object item in items) {
				size += getObjectSize(item);
			}
			return size;
		}
		return IntPtr.Size;
	}
}
