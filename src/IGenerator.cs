/*
 * Base class for components that build board content from a level ID string. Its helpers turn ID
 * characters into numbers, directions and wrapped slices.
 */
using UnityEngine;

public abstract class IGenerator : MonoBehaviour
{
	public enum Generates
	{
		walls,
		snakes,
		arrowSpikes,
		fireStarters
	}

	public Generates entityType;
	protected Board board;
	public GameObject prefab;
	protected int idStringLength = 8;

	public char[] GetWrappedSubString(char[] str, int start, int total)
	{
		int arrSize = ListUtils.CountSize(str);
		
		char[] substr = new char[total];
		for (int i = 0; i < total; i += 1)
		{
			// Indices wrap modulo the array size, so for 8 characters, start 6 and total 4 read 6,
			// 7, 0, 1.
			substr[i] = str[(start + i) % arrSize];
		}
		return substr;
	}

	public int ToIndexInt(char c)
	{
		// Subtracting '0' and then 17 offsets the character so that 'A' gives 0 before the modulo
		// 26.
		return MathUtils.Mod(c - (int)'0' - 17, 26);
	}

	public int ToInt(char c)
	{
		return c - ((int)'0');
	}

	public float ToIndexFloat(char c)
	{
		return MathUtils.Mod(c - (int)'0' - 17f, 26f);
	}

	public float ToFloat(char c)
	{
		return c - ((int)'0');
	}



	public Snake.Direction DirectionFromInt(int i)
	{
		// In C# a negative i leaves a negative remainder, which matches no case and reaches the
		// error log below.
		switch(i % 4)
		{
		case 0: return Snake.Direction.UP;
		case 1: return Snake.Direction.DOWN;
		case 2: return Snake.Direction.LEFT;
		case 3: return Snake.Direction.RIGHT;
		}

		Debug.LogError("ERROR IN MY UNDERSTANDING OF MODULUS!");
		return Snake.Direction.INVALID;
	}

	public abstract int GetGeneratorVersion();
	public abstract void GenerateFromID(string ID);

}
