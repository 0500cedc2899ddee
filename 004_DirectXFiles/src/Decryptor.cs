/*
 * Reads a table of strings from an embedded resource and serves them by integer key, and supplies
 * DEFLATE (RFC 1951) pieces: the fixed and length/distance tables, canonical code assignment,
 * bit-by-bit decoding trees, length-limited code lengths via package-merge, and run-length
 * encoding of code-length sequences. StringTable is built once, by its static constructor, when
 * EncryptedStrings.Get first reaches it. Code lengths from ComputeCodeLengths go into CreateCodes,
 * whose codes feed BuildTrees for decoding, FixedCodeSize or WeightedSum for size estimates, and
 * EncodeCodeLengths for a block header.
 */
using System;

internal sealed class EncryptedStrings
{
	private delegate string NameDecoder(int key);

	private sealed class StringTable
	{
		private static readonly NameDecoder nameDecoder;

		public static readonly StringTable Instance;

		private System.Collections.Generic.Dictionary<int, string> strings;

		/// <summary>
		/// Throws KeyNotFoundException for a key that no record produced.
		/// </summary>
		public string Lookup(int key)
		{
			return strings[key];
		}

		/// <summary>
		/// nameDecoder must be assigned before Instance is created, because the private constructor
		/// calls it to name the resource; swapping these two lines would invoke a null delegate.
		/// </summary>
		static StringTable()
		{
			nameDecoder = new NameDecoder(DecodeName);
			Instance = new StringTable();
		}

		private StringTable()
		{
			// The resource name comes from DecodeName(0); that stream goes through cnshk.veotr,
			// and the MemoryStream it returns is read from start to end.
			System.IO.MemoryStream memoryStream = cnshk.veotr(System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(StringTable)).Assembly.GetManifestResourceStream(nameDecoder(0)));
			System.IO.BinaryReader binaryReader = new System.IO.BinaryReader((System.IO.Stream)memoryStream);
			long length = memoryStream.Length;
			strings = new System.Collections.Generic.Dictionary<int, string>();
			while (memoryStream.Position < length)
			{
				// The key is the record's start offset plus 44, XORed with 34385, taken before
				// ReadString moves the position; the first record, at offset 0, gets 44 ^ 34385 =
				// 34429. Offsets only rise and XOR with a constant is one-to-one, so keys never
				// collide.
				strings.Add(((int)memoryStream.Position + 44) ^ 34385, binaryReader.ReadString());
			}
		}
	}

	public static string Get(int key)
	{
		return StringTable.Instance.Lookup(key);
	}

	/// <summary>
	/// XORs every character of the fixed string with one mask derived from key, from the last index
	/// down to 0, so the same key always yields the same name.
	/// </summary>
	public static string DecodeName(int key)
	{
		char[] array = "ÅÊÃû".ToCharArray();
		int num = array.Length;
		while (--num >= 0)
		{
			array[num] ^= (char)(-((54648322 ^ 611326393) - 657582843) >> 6 ^ key);
		}
		return new string(array);
	}
}
internal sealed class DeflateTables
{
	internal static cnshf[] FixedLiteralCodes;

	internal static cnshf[] FixedDistanceCodes;

	internal static HuffmanTrees FixedTrees;

	internal static readonly int[] CodeLengthOrder;

	internal static readonly int[] LengthBase;

	internal static readonly int[] LengthExtraBits;

	internal static readonly int[] DistanceBase;

	internal static readonly int[] DistanceExtraBits;

	static DeflateTables()
	{
		FixedLiteralCodes = new cnshf[288];
		FixedDistanceCodes = new cnshf[32];
		CodeLengthOrder = new int[19]
		{
			16, 17, 18, 0, 8, 7, 9, 6, 10, 5,
			11, 4, 12, 3, 13, 2, 14, 1, 15
		};
		LengthBase = new int[29]
		{
			3, 4, 5, 6, 7, 8, 9, 10, 11, 13,
			15, 17, 19, 23, 27, 31, 35, 43, 51, 59,
			67, 83, 99, 115, 131, 163, 195, 227, 258
		};
		// Indexes 8 to 27 get 1 to 5 extra bits, rising every four entries (8–11 get 1, 24–27 get
		// 5); indexes 0–7 and 28, for length 258, stay 0.
		LengthExtraBits = new int[29];
		int extraBits = 0;
		for (int i = 8; i < 28; i++)
		{
			if (i % 4 == 0)
			{
				extraBits++;
			}
			LengthExtraBits[i] = extraBits;
		}
		DistanceBase = new int[30]
		{
			1, 2, 3, 4, 5, 7, 9, 13, 17, 25,
			33, 49, 65, 97, 129, 193, 257, 385, 513, 769,
			1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
		};
		// Indexes 4 to 29 get 1 to 13 extra bits, rising every two entries (4–5 get 1, 28–29 get
		// 13); 0–3 stay 0.
		DistanceExtraBits = new int[30];
		extraBits = 0;
		for (int i = 4; i < 30; i++)
		{
			if (i % 2 == 0)
			{
				extraBits++;
			}
			DistanceExtraBits[i] = extraBits;
		}
		// Fixed literal/length code: symbols 0–143 get 8-bit codes from 48, 144–255 9-bit from
		// 400, 256–279 7-bit from 0, 280–287 8-bit from 192, consecutive within each range.
		for (int i3 = 0; i3 <= 143; i3++)
		{
			FixedLiteralCodes[i3].guhwx = 48 + i3;
			FixedLiteralCodes[i3].guhxi = 8;
		}
		for (int i4 = 144; i4 <= 255; i4++)
		{
			FixedLiteralCodes[i4].guhwx = 400 + i4 - 144;
			FixedLiteralCodes[i4].guhxi = 9;
		}
		for (int i5 = 256; i5 <= 279; i5++)
		{
			FixedLiteralCodes[i5].guhwx = i5 - 256;
			FixedLiteralCodes[i5].guhxi = 7;
		}
		for (int i6 = 280; i6 <= 287; i6++)
		{
			FixedLiteralCodes[i6].guhwx = 192 + i6 - 280;
			FixedLiteralCodes[i6].guhxi = 8;
		}
		for (int i7 = 0; i7 <= 31; i7++)
		{
			FixedDistanceCodes[i7].guhwx = i7;
			FixedDistanceCodes[i7].guhxi = 5;
		}
		FixedTrees = BuildTrees(FixedLiteralCodes, FixedDistanceCodes);
	}

	/// <summary>
	/// Total bits for counts and code lengths at matching indexes; lengths must be at least as long
	/// as counts.
	/// </summary>
	internal static int WeightedSum(int[] counts, int[] lengths)
	{
		int sum = 0;
		for (int i = 0; i < counts.Length; i++)
		{
			sum += counts[i] * lengths[i];
		}
		return sum;
	}

	/// <summary>
	/// Bits the symbols would take with the fixed codes, extra bits excluded; more than 288 literal
	/// or 32 distance counts overrun the tables.
	/// </summary>
	internal static int FixedCodeSize(int[] literalCounts, int[] distanceCounts)
	{
		int size = 0;
		for (int i = 0; i < literalCounts.Length; i++)
		{
			size += literalCounts[i] * FixedLiteralCodes[i].guhxi;
		}
		for (int j = 0; j < distanceCounts.Length; j++)
		{
			size += distanceCounts[j] * FixedDistanceCodes[j].guhxi;
		}
		return size;
	}

	internal static cnshf[] CreateCodes(int[] lengths)
	{
		cnshf[] array = new cnshf[lengths.Length];
		for (int i = 0; i < lengths.Length; i++)
		{
			array[i].guhxi = lengths[i];
		}
		AssignCanonicalCodes(array);
		return array;
	}

	/// <summary>
	/// Gives canonical codes: within a length, symbols in index order. Example: lengths {2,1,3,3}
	/// give counts 0,1,1,2, nextCode 0, 2 and 6 for lengths 1, 2 and 3, so the symbols get codes 2,
	/// 0, 6, 7. An empty array throws on codes[0].
	/// </summary>
	internal static void AssignCanonicalCodes(cnshf[] codes)
	{
		int maxLength = codes[0].guhxi;
		for (int i = 1; i < codes.Length; i++)
		{
			if (maxLength < codes[i].guhxi)
			{
				maxLength = codes[i].guhxi;
			}
		}
		int[] lengthCounts = new int[maxLength + 1];
		for (int j = 0; j < codes.Length; j++)
		{
			lengthCounts[codes[j].guhxi]++;
		}
		int[] nextCode = new int[maxLength + 1];
		int code = 0;
		// Zero-length entries were counted above but must not shift the codes of real lengths.
		lengthCounts[0] = 0;
		for (int k = 1; k <= maxLength; k++)
		{
			// Addition binds tighter than the shift, so this is (code + count of the previous
			// length) << 1.
			code = code + lengthCounts[k - 1] << 1;
			nextCode[k] = code;
		}
		for (int m = 0; m < codes.Length; m++)
		{
			int length = codes[m].guhxi;
			if (length != 0)
			{
				codes[m].guhwx = nextCode[length];
				nextCode[length]++;
			}
		}
	}

	internal static HuffmanTrees BuildTrees(cnshf[] literalCodes, cnshf[] distanceCodes)
	{
		return new HuffmanTrees
		{
			Literals = BuildTree(literalCodes),
			Distances = BuildTree(distanceCodes)
		};
	}

	/// <summary>
	/// Keeps only symbols with a non-zero length, then builds from the root with an empty prefix at
	/// depth 0.
	/// </summary>
	internal static HuffmanNode BuildTree(cnshf[] codes)
	{
		CodeEntry[] array = new CodeEntry[codes.Length];
		int count = 0;
		for (int i = 0; i < codes.Length; i++)
		{
			if (codes[i].guhxi > 0)
			{
				CodeEntry entry = default(CodeEntry);
				entry.Code = codes[i];
				entry.Symbol = (ushort)i;
				array[count++] = entry;
			}
		}
		return BuildNode(array, count, 0, 0);
	}

	/// <summary>
	/// Splits entries by their next bit from the most significant end until an entry's whole code
	/// equals the path prefix, which makes the node a leaf and drops the other entries. Example:
	/// code 6 of length 3 goes One, One, Zero and is a leaf at depth 3. A branch with no entries
	/// stays null.
	/// </summary>
	private static HuffmanNode BuildNode(CodeEntry[] entries, int count, int prefix, int depth)
	{
		CodeEntry[] zeroEntries = new CodeEntry[count];
		CodeEntry[] oneEntries = new CodeEntry[count];
		HuffmanNode node = new HuffmanNode();
		node.IsLeaf = false;
		int oneCount = 0;
		int zeroCount = 0;
		for (int i = 0; i < count; i++)
		{
			CodeEntry entry = entries[i];
			if (entry.Code.guhxi == depth && entry.Code.guhwx == prefix)
			{
				node.IsLeaf = true;
				node.Symbol = entry.Symbol;
			}
			else if ((entry.Code.guhwx >> entry.Code.guhxi - depth - 1 & 1) != 0)
			{
				oneEntries[oneCount++] = entry;
			}
			else
			{
				zeroEntries[zeroCount++] = entry;
			}
		}
		if (!node.IsLeaf)
		{
			if (zeroCount > 0)
			{
				node.Zero = BuildNode(zeroEntries, zeroCount, prefix << 1, depth + 1);
			}
			if (oneCount > 0)
			{
				node.One = BuildNode(oneEntries, oneCount, prefix << 1 | 1, depth + 1);
			}
		}
		return node;
	}

	/// <summary>
	/// Valid only for length symbols 257 to 285.
	/// </summary>
	internal static void GetLengthInfo(int symbol, out int baseLength, out int extraBits)
	{
		baseLength = LengthBase[symbol - 257];
		extraBits = LengthExtraBits[symbol - 257];
	}

	/// <summary>
	/// On a miss BinarySearch returns the complement of the insertion point, so one less is the
	/// largest base not above length. Example: 20 lies between bases 19 and 23, giving index 12,
	/// symbol 269, extra 1 and 2 extra bits. Lengths below 3 yield index -1 and throw.
	/// </summary>
	internal static void EncodeLength(int length, out int symbol, out int extra, out int extraBits)
	{
		int index = Array.BinarySearch(LengthBase, length);
		if (index < 0)
		{
			index = ~index - 1;
		}
		symbol = index + 257;
		extra = length - LengthBase[index];
		extraBits = LengthExtraBits[index];
	}

	/// <summary>
	/// Same search over distances: 6 falls after base 5, giving symbol 4, extra 1 and 1 extra bit.
	/// </summary>
	internal static void EncodeDistance(int distance, out int symbol, out int extra, out int extraBits)
	{
		int index = Array.BinarySearch(DistanceBase, distance);
		if (index < 0)
		{
			index = ~index - 1;
		}
		symbol = index;
		extra = distance - DistanceBase[index];
		extraBits = DistanceExtraBits[index];
	}

	internal static int[] ComputeCodeLengths(int[] frequencies, int maxBits)
	{
		return LengthLimitedCodes.Compute(frequencies, maxBits);
	}

	internal static int[] ComputeCodeLengths(int[] frequencies)
	{
		return LengthLimitedCodes.Compute(frequencies, 15);
	}

	/// <summary>
	/// Extra bits after code-length symbols 16, 17 and 18; all other symbols carry none.
	/// </summary>
	internal static int CodeLengthExtraBits(int symbol)
	{
		switch (symbol)
		{
		default:
			return 0;
		case 16:
			return 2;
		case 17:
			return 3;
		case 18:
			return 7;
		}
	}

	/// <summary>
	/// Symbols and their extra values share one array: each 16, 17 or 18 is directly followed by
	/// its count minus its minimum.
	/// </summary>
	internal static int[] EncodeCodeLengths(int[] lengths, int offset, int count)
	{
		IntList output = new IntList();
		int position = 0;
		while (position < count)
		{
			if (lengths[offset + position] == 0)
			{
				int run = 0;
				do
				{
					run++;
				}
				while (position + run < count && run < 138 && lengths[offset + position + run] == 0);
				// Zero runs of 1–2 are written literally, 3–10 as 17 and 11–138 as 18.
				if (run < 3)
				{
					if (run >= 1)
					{
						output.Add(0);
					}
					if (run >= 2)
					{
						output.Add(0);
					}
				}
				else if (run < 11)
				{
					output.Add(17);
					output.Add(run - 3);
				}
				else
				{
					output.Add(18);
					output.Add(run - 11);
				}
				position += run;
			}
			else
			{
				// A non-zero length is written literally, then three to six following copies
				// become one 16; with fewer copies nothing is skipped and each copy is written on
				// a later pass. Example: five 8s give 8, 16, 1; three 8s give 8, 8, 8.
				int value = lengths[offset + position++];
				output.Add(value);
				int repeat = 0;
				while (position + repeat < count && repeat < 6 && lengths[offset + position + repeat] == value)
				{
					repeat++;
				}
				if (repeat >= 3)
				{
					output.Add(16);
					output.Add(repeat - 3);
					position += repeat;
				}
			}
		}
		return output.ToArray();
	}

	private sealed class LengthLimitedCodes
	{
		/// <summary>
		/// Sorts frequencies with symbol indexes as companion items, drops zeros, computes lengths
		/// for the rest in ascending order and maps them back; unused symbols get 0, a lone used
		/// symbol gets 1.
		/// </summary>
		internal static int[] Compute(int[] frequencies, int maxBits)
		{
			int[] order = new int[frequencies.Length];
			int[] sorted = new int[frequencies.Length];
			for (int i = 0; i < order.Length; i++)
			{
				order[i] = i;
			}
			Array.Copy(frequencies, sorted, frequencies.Length);
			Array.Sort(sorted, order);
			int zeroCount = 0;
			while (zeroCount < sorted.Length && sorted[zeroCount] == 0)
			{
				zeroCount++;
			}
			int[] weights = new int[sorted.Length - zeroCount];
			Array.Copy(sorted, zeroCount, weights, 0, weights.Length);
			int[] codeLengths;
			if (weights.Length == 0)
			{
				codeLengths = new int[0];
			}
			else if (weights.Length == 1)
			{
				codeLengths = new int[] { 1 };
			}
			else
			{
				codeLengths = PackageMerge(weights, maxBits);
			}
			int[] result = new int[frequencies.Length];
			for (int j = 0; j < codeLengths.Length; j++)
			{
				result[order[j + zeroCount]] = codeLengths[j];
			}
			return result;
		}

		/// <summary>
		/// levels[k] merges the original weights with packages (sums of adjacent pairs) of level
		/// k-1. The walk back takes 2(n-1) items at the top level; each original weight met adds
		/// one bit to that symbol, and twice the packages met sets how many items are read one
		/// level down.
		/// </summary>
		private static int[] PackageMerge(int[] weights, int maxBits)
		{
			int symbolCount = weights.Length;
			int[][] levels = new int[maxBits][];
			levels[0] = weights;
			int[] packages = new int[weights.Length / 2];
			for (int i = 0; i < packages.Length; i++)
			{
				packages[i] = weights[i * 2] + weights[i * 2 + 1];
			}
			for (int level = 1; level < maxBits; level++)
			{
				int[] merged = Merge(packages, weights);
				levels[level] = merged;
				packages = new int[merged.Length / 2];
				for (int j = 0; j < packages.Length; j++)
				{
					packages[j] = merged[j * 2] + merged[j * 2 + 1];
				}
			}
			int[] codeLengths = new int[symbolCount];
			int active = symbolCount - 1;
			for (int k = maxBits - 1; k >= 0; k--)
			{
				int[] items = levels[k];
				int packageCount = 0;
				int symbol = 0;
				for (int m = 0; m < active * 2; m++)
				{
					// Matches by value, relying on Merge placing a weight before an equal package.
					if (symbol < weights.Length && weights[symbol] == items[m])
					{
						codeLengths[symbol]++;
						symbol++;
					}
					else
					{
						packageCount++;
					}
				}
				active = packageCount;
			}
			return codeLengths;
		}

		/// <summary>
		/// Merges two ascending arrays; on a tie the weight goes first.
		/// </summary>
		private static int[] Merge(int[] packages, int[] weights)
		{
			int[] result = new int[packages.Length + weights.Length];
			int i = 0;
			int j = 0;
			int k = 0;
			while (i < packages.Length && j < weights.Length)
			{
				if (packages[i] < weights[j])
				{
					result[k++] = packages[i++];
				}
				else
				{
					result[k++] = weights[j++];
				}
			}
			while (i < packages.Length)
			{
				result[k++] = packages[i++];
			}
			while (j < weights.Length)
			{
				result[k++] = weights[j++];
			}
			return result;
		}
	}

	private struct CodeEntry
	{
		internal cnshf Code;

		internal ushort Symbol;
	}
}
/// <summary>
/// Starts at 16 slots and doubles when full; Add returns the new item's index.
/// </summary>
internal class IntList
{
	private int[] items;

	private int count;

	public int Count => count;

	[System.Runtime.CompilerServices.IndexerName("Element")]
	public int this[int index] => items[index];

	public IntList()
	{
		items = new int[16];
	}

	public int Add(int value)
	{
		if (count == items.Length)
		{
			int[] array = new int[count * 2];
			Array.Copy(items, 0, array, 0, count);
			items = array;
		}
		items[count] = value;
		int index = count;
		count = index + 1;
		return index;
	}

	public int[] ToArray()
	{
		int[] array = new int[count];
		Array.Copy(items, 0, array, 0, count);
		return array;
	}
}
/// <summary>
/// A leaf holds Symbol; otherwise Zero and One follow bit 0 and bit 1 and may be null.
/// </summary>
internal sealed class HuffmanNode
{
	internal bool IsLeaf;

	internal ushort Symbol;

	internal HuffmanNode Zero;

	internal HuffmanNode One;
}
internal sealed class HuffmanTrees
{
	internal HuffmanNode Literals;

	internal HuffmanNode Distances;
}
