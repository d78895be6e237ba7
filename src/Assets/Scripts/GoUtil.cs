/*
 * Bit tests on int flags, array filling, and switching groups of game objects on or off.
 */
using UnityEngine;

public static class GoUtil
{
	public static int BitCount(int value)
	{
		// Counted through uint, so BitCount(-1) is 32.
		return System.Numerics.BitOperations.PopCount((uint)value);
	}

	public static bool HasBit(int value, int n)
	{
		// n is a 0-based bit index; e.g. HasBit(5, 2) is true, since 5 is 101 in binary.
		return (value & (1 << n)) != 0;
	}

	public static T[] Populate<T>(T[] array, T value)
	{
		for (int i = 0; i < array.Length; i++)
			array[i] = value;
		return array;
	}

	public static void SetActive(Component[] items, bool active)
	{
		foreach (Component c in items)
			c.gameObject.SetActive(active);
	}

	public static void SetActive(GameObject[] items, bool active)
	{
		foreach (GameObject g in items)
			g.SetActive(active);
	}

	public static void SetActive(this Component c, bool active)
	{
		c.gameObject.SetActive(active);
	}
}
