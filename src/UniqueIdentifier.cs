using System;

/// <summary>
/// Friend codes: 8 characters. SwapOrder turns a code into its data order and back (it swaps fixed
/// pairs of positions). In data order, positions 0-4 and 6 are the code's own characters (3 from
/// the time it was made, 3 random), position 5 is the profile picture id ('0' to '2') and position
/// 7 is the check character: the weighted sum of the other seven values (weights 1 to 7, modulo
/// 31) looked up in ALPHABET. Any single mistyped character, or two neighbours swapped, changes the
/// sum, so ValidateID rejects it.
/// </summary>
public static class UniqueIdentifier
{
	public const int ID_LENGTH = 8;
	public const int PICTURE_INDEX = 5;
	public const int PICTURE_COUNT = 3;
	private const int CHECK_INDEX = 7;
	// 31 characters (a prime count), without 0, 1, I, O and Z, which read alike.
	private const string ALPHABET = "23456789ABCDEFGHJKLMNPQRSTUVWXY";
	// SWAP[i] is the position that character i moves to; applying it twice gives the code back.
	private static readonly int[] SWAP = { 6, 5, 7, 4, 3, 1, 0, 2 };

	public static string GetUniqueIdByCombine()
	{
		char[] data = new char[ID_LENGTH];
		long time = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
		int[] payload = { 0, 1, 2, 3, 4, 6 };
		for (int i = 0; i < 3; i++)
		{
			data[payload[i]] = ALPHABET[(int)(time % ALPHABET.Length)];
			time /= ALPHABET.Length;
		}
		for (int i = 3; i < payload.Length; i++)
			data[payload[i]] = ALPHABET[UnityEngine.Random.Range(0, ALPHABET.Length)];
		data[PICTURE_INDEX] = (char)('0' + UnityEngine.Random.Range(0, PICTURE_COUNT));
		data[CHECK_INDEX] = ALPHABET[CheckValue(data)];
		return SwapOrder(new string(data));
	}

	/// <summary>True only for a well-formed code whose check character matches.</summary>
	public static bool ValidateID(string id)
	{
		if (id == null || id.Length != ID_LENGTH)
			return false;
		string data = SwapOrder(id);
		for (int i = 0; i < ID_LENGTH; i++)
		{
			if (i == PICTURE_INDEX)
			{
				if (data[i] < '0' || data[i] >= '0' + PICTURE_COUNT)
					return false;
			}
			else if (ALPHABET.IndexOf(data[i]) < 0)
			{
				return false;
			}
		}
		return ALPHABET.IndexOf(data[CHECK_INDEX]) == CheckValue(data.ToCharArray());
	}

	/// <summary>
	/// Swaps the characters between code order and data order. A string that is not 8 characters
	/// long comes back unchanged.
	/// </summary>
	public static string SwapOrder(string id)
	{
		if (id == null || id.Length != ID_LENGTH)
			return id;
		char[] swapped = new char[ID_LENGTH];
		for (int i = 0; i < ID_LENGTH; i++)
			swapped[SWAP[i]] = id[i];
		return new string(swapped);
	}

	private static int CheckValue(char[] data)
	{
		int sum = 0;
		for (int i = 0; i < CHECK_INDEX; i++)
		{
			int value = i == PICTURE_INDEX ? data[i] - '0' : ALPHABET.IndexOf(data[i]);
			sum += (i + 1) * value;
		}
		return sum % ALPHABET.Length;
	}
}
