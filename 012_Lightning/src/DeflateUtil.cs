using System;
using System.Linq;
using System.Text;

namespace Lightning
{
    /// <summary>
    /// This class contains constants used for deflate compression, and
    /// some utility methods.
    /// </summary>
    internal sealed class DeflateUtil
    {
        /// <summary>
        /// Order in which the lengths of the code length codes are stored.
        /// </summary>
        internal static readonly int[] CodeLengthOrder = new int[]
        {
        16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15
        };

        /// <summary>
        /// Huffman trees of the fixed literal/length and distance codes.
        /// </summary>
        internal static HuffmanTrees FixedTrees;

        /// <summary>
        /// The fixed table for literal/length codes.
        /// </summary>
        internal static HuffmanCode[] LiteralTable;
        /// <summary>
        /// The fixed table for distance codes.
        /// </summary>
        internal static HuffmanCode[] DistanceTable;

        /// <summary>
        /// Extra bits for each length code (starting with 257).
        /// </summary>
        internal static readonly int[] LengthExtraBits;
        /// <summary>
        /// The base length for each length code (starting with 257).
        /// </summary>
        internal static readonly int[] LengthBase = new int[]
        {
        3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
        35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
        };

        /// <summary>
        /// Extra bits for each distance code.
        /// </summary>
        internal static readonly int[] DistanceExtraBits;
        /// <summary>
        /// The base distance for each distance code.
        /// </summary>
        internal static readonly int[] DistanceBase = new int[]
        {
        1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
        257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385,
        24577
        };

        /// <summary>
        /// Builds the fixed deflate tables once per process; FixedTrees must be created last,
        /// because CreateHuffmanTrees reads the finished LiteralTable and DistanceTable.
        /// </summary>
        static DeflateUtil()
        {
            LiteralTable = new HuffmanCode[288];
            DistanceTable = new HuffmanCode[32];

            // extra bits of the length codes
            LengthExtraBits = new int[29];
            // Length codes 257..264 (indices 0..7) have no extra bits; from index 8 every four
            // codes add one bit, so 265..268 get 1 and 281..284 get 5. Index 28 (length 258) is
            // skipped by the loop and keeps 0.
            for (int i = 8, bits = 0; i < 28; i++)
            {
                if (i % 4 == 0) bits++;
                LengthExtraBits[i] = bits;
            }

            // extra bits of the distance codes
            DistanceExtraBits = new int[30];
            // Distance codes 0..3 have no extra bits; from code 4 every two codes add one bit, so
            // codes 4 and 5 get 1 and codes 28 and 29 get 13.
            for (int j = 4, bits = 0; j < 30; j++)
            {
                if (j % 2 == 0)
                    bits++;
                DistanceExtraBits[j] = bits;
            }

            // literal (0..287) tables
            int k = 0;
            // Literals 0..143 get 8-bit codes 48..191.
            while (k <= 143)
            {
                LiteralTable[k].Value = 48 + k;
                LiteralTable[k++].Length = 8;
            }
            int l = 144;
            // Literals 144..255 get 9-bit codes 400..511.
            while (l <= 255)
            {
                LiteralTable[l].Value = 400 + (l - 144);
                LiteralTable[l++].Length = 9;
            }
            int l1 = 256;
            // Symbols 256..279 get 7-bit codes 0..23; 256 is end-of-block.
            while (l1 <= 279)
            {
                LiteralTable[l1].Value = l1 - 256;
                LiteralTable[l1++].Length = 7;
            }
            int l2 = 280;
            // Symbols 280..287 get 8-bit codes 192..199, directly after the 7-bit range when
            // shifted.
            while (l2 <= 287)
            {
                LiteralTable[l2].Value = 192 + (l2 - 280);
                LiteralTable[l2++].Length = 8;
            }

            // distance (0..31) tables
            int i1 = 0;
            // All 32 distance symbols use 5-bit codes equal to their index, including the two
            // unused ones.
            while (i1 <= 31)
            {
                DistanceTable[i1].Value = i1;
                DistanceTable[i1++].Length = 5;
            }

            FixedTrees = CreateHuffmanTrees(LiteralTable, DistanceTable);
        }

        /// <summary>
        /// Calculating dotproduct of two int arrays.
        /// </summary>
        internal static int DotProduct(int[] values, int[] weights)
        {
            int sum = 0;
            for (int i = 0; i < values.Length; i++)
                sum += values[i] * weights[i];
            return sum;
        }

        /// <summary>
        /// Calculating the cost by the lengths of the fixed codes.
        /// </summary>
        internal static int FixedCodeCost(int[] literalCounts, int[] distanceCounts)
        {
            // Counts only code bits; extra bits of lengths and distances are not included. Each
            // count array must be no longer than its fixed table (288 and 32).
            int sum = 0;
            for (int i = 0; i < literalCounts.Length; i++)
                sum += literalCounts[i] * LiteralTable[i].Length;
            for (int i = 0; i < distanceCounts.Length; i++)
                sum += distanceCounts[i] * DistanceTable[i].Length;
            return sum;
        }

        /// <summary>
        /// Create the code table by the lengths of the codes.
        /// </summary>
        internal static HuffmanCode[] CreateCodeTable(int[] lengths)
        {
            HuffmanCode[] res = new HuffmanCode[lengths.Length];
            for (int i = 0; i < lengths.Length; i++)
                res[i].Length = lengths[i];
            AssignCodes(res);
            return res;
        }

        /// <summary>
        /// Generating the code table by the lengths of the codes.
        /// </summary>
        internal static void AssignCodes(HuffmanCode[] table)
        {
            // First get max bits count.
            int max = table[0].Length;
            for (int i = 1; i < table.Length; i++)
                if (max < table[i].Length) max = table[i].Length;
            int[] bitCount = new int[max + 1];
            for (int i = 0; i < table.Length; i++)
                bitCount[table[i].Length]++;

            int[] nextCode = new int[max + 1];
            int code = 0;
            // Zero-length entries must not take code space, so their count is cleared before the
            // running code is computed.
            bitCount[0] = 0;
            for (int i = 1; i <= max; i++)
            {
                // Canonical codes: the first code of length i is (first code of length i-1 plus
                // the number of codes of length i-1), shifted left once. For lengths 2,1,3,3 this
                // yields codes 10, 0, 110, 111.
                code = (code + bitCount[i - 1]) << 1;
                nextCode[i] = code;
            }
            for (int i = 0; i < table.Length; i++)
            {
                int bits = table[i].Length;
                if (bits != 0)
                    table[i].Value = nextCode[bits]++;
            }
        }

        /// <summary>
        /// Generate Huffman trees by the codes.
        /// </summary>
        internal static HuffmanTrees CreateHuffmanTrees(HuffmanCode[] literals, HuffmanCode[] distances)
        {
            HuffmanTrees table = new HuffmanTrees();
            table.LiteralTree = CreateTree(literals);
            table.DistanceTree = CreateTree(distances);
            return table;
        }

        /// <summary>
        /// Helper function for CreateHuffmanTrees.
        /// </summary>
        internal static HuffmanNode CreateTree(HuffmanCode[] table)
        {
            CodeEntry[] codes = new CodeEntry[table.Length];
            int count = 0;
            for (int i = 0; i < table.Length; i++)
            {
                // Only create encoding prefices for the 'real' codes.
                if (table[i].Length > 0)
                {
                    CodeEntry code = new CodeEntry();
                    code.Code = table[i];
                    code.Symbol = (ushort)i;
                    codes[count++] = code;
                }
            }

            // An empty table yields a single non-leaf node with no branches.
            return BuildSubtree(codes, count, 0, 0);
        }

        /// <summary>
        /// Generate a part of the Huffman tree based on the prefixes of the codes.
        /// </summary>
        private static HuffmanNode BuildSubtree(CodeEntry[] entries,
            int count, int prefix, int depth)
        {
            // Each recursion level allocates new arrays sized to the entries still under this
            // prefix.
            CodeEntry[] left = new CodeEntry[count];
            CodeEntry[] right = new CodeEntry[count];
            
            HuffmanNode res = new HuffmanNode();
            res.IsLeaf = false;
            int l = 0, r = 0;
            for (int i = 0; i < count; i++)
            {
                CodeEntry code = entries[i];
                // An entry ends here only when both its whole code value and its length match this
                // node's prefix and depth.
                if (code.Code.Value == prefix
                    && code.Code.Length == depth)
                {
                    // The code ends at this depth, so this node is a leaf.
                    res.IsLeaf = true;
                    res.Symbol = code.Symbol;
                }
                else
                {
                    // Relocate the code by the value of the depth'th bit.
                    if ((code.Code.Value
                        >> (code.Code.Length - depth - 1) & 1) != 0)
                        right[r++] = code;
                    else
                        left[l++] = code;
                }
            }
            if (!res.IsLeaf)
            {
                // Branches are made only for sides that have codes, so a node in an incomplete
                // code can lack one child.
                if (l > 0) res.ZeroBranch =
                    BuildSubtree(left, l, prefix << 1, depth + 1);
                if (r > 0) res.OneBranch =
                    BuildSubtree(right, r, prefix << 1 | 1, depth + 1);
            }
            return res;
        }

        /// <summary>
        /// Find base length and number of extra bits of a length code.
        /// </summary>
        internal static void GetLengthCodeInfo(int code,
            out int baseLength, out int extraBits)
        {
            // Code must be 257..285; any other value indexes outside the arrays.
            baseLength = LengthBase[code - 257];
            extraBits = LengthExtraBits[code - 257];
        }

        /// <summary>
        /// Find length code, extra value and number of extra bits.
        /// </summary>
        internal static void FindLengthCode(int length,
            out int code, out int extraValue, out int extraBits)
        {
            int idx = Array.BinarySearch(LengthBase, length);
            // With no exact match, the complement of the result gives the first larger base, and
            // subtracting one gives the code whose range covers the value. For length 12: base 11,
            // code 266, extra value 1, one extra bit. Only lengths 3..258 are valid.
            if (idx < 0) idx = ~idx - 1;
            code = idx + 257;
            extraValue = length - LengthBase[idx];
            extraBits = LengthExtraBits[idx];
        }

        /// <summary>
        /// Find distance code, extra value and number of extra bits.
        /// </summary>
        internal static void FindDistanceCode(int distance,
            out int code, out int extraValue, out int extraBits)
        {
            int idx = Array.BinarySearch(DistanceBase, distance);
            // For distance 6: base 5, code 4, extra value 1, one extra bit. Distances below 1 give
            // an invalid index.
            if (idx < 0) idx = ~idx - 1;
            code = idx;
            extraValue = distance - DistanceBase[idx];
            extraBits = DistanceExtraBits[idx];
        }

        /// <summary>
        /// Create the appropriate Huffman code lengths based on a
        /// table of frequencies, limited to the given number of bits.
        /// </summary>
        internal static int[] ComputeCodeLengths(int[] frequencies, int maxBits)
        {
            return LengthLimitedCoder.Compute(frequencies, maxBits);
        }

        /// <summary>
        /// Create the appropriate Huffman code lengths.
        /// </summary>
        internal static int[] ComputeCodeLengths(int[] frequencies)
        {
            // Code lengths are limited to 15 bits.
            return LengthLimitedCoder.Compute(frequencies, 15);
        }

        /// <summary>
        /// Find the appropriate repeat count extra bits for a code.
        /// </summary>
        internal static int GetRepeatExtraBits(int code)
        {
            switch (code)
            {
                // Code 16 repeats the previous length 3..6 times, 17 writes 3..10 zeros, and 18
                // writes 11..138 zeros, so 2, 3 and 7 bits are enough for the counts.
                case 16: return 2;
                case 17: return 3;
                case 18: return 7;
                default: return 0;
            }
        }

        /// <summary>
        /// Compress a vector containing the code lengths of another huffman
        /// prefix code lengths vector with the specialized runlength coder
        /// given by the constants REPEAT of deflate.
        /// </summary>
        internal static int[] EncodeCodeLengths(int[] lengths, int offset, int length)
        {
            // tmp stores the encoded result.
            IntList tmp = new IntList();

            // The output puts each repeat code and its extra value in separate entries, so a
            // consumer reads one more value after codes 16, 17 and 18.
            for (int i = 0; i < length; )
            {
                if (lengths[offset + i] == 0)
                {
                    // Encoding zeros.
                    int count = 0;
                    do
                    {
                        count++;
                    } while ((count < 138) && (i + count < length)
                        && lengths[offset + i + count] == 0);

                    if (count < 3)
                    {
                        if (count >= 1) tmp.Add(0);
                        if (count >= 2) tmp.Add(0);
                    }
                    else if (count < 11)
                    {
                        tmp.Add(17);
                        tmp.Add(count - 3);
                    }
                    else
                    {
                        tmp.Add(18);
                        tmp.Add(count - 11);
                    }
                    i += count;
                }
                else
                {
                    // Encoding number without precedeing identical code length.
                    // Any of the length coding rules are just to compress
                    // better. In the worst case, the length is not compressed
                    // i.e., one repeat for each code.
                    int prevval = lengths[offset + i++];
                    tmp.Add(prevval);
                    int count = 0;
                    // Code 16 can repeat only 3..6 times, so at most six copies after the first
                    // are counted. A run of 10 equal values becomes value, 16 with 3, then value,
                    // 16 with 0.
                    while (i + count < length && count<6)
                    {
                        if (lengths[offset + i + count] == prevval)
                            count++;
                        else
                            break;
                    }
                    // Runs of one or two copies are not consumed here; the next passes write them
                    // out as plain values.
                    if (count >= 3)
                    {
                        tmp.Add(16);
                        tmp.Add(count - 3);
                        i += count;
                    }
                }
            }

            return tmp.ToArray();
        }

        /// <summary>
        /// Helper class for computing length-limited Huffman code lengths.
        /// </summary>
        private sealed class LengthLimitedCoder
        {
            /// <summary>
            /// The actual function.
            /// </summary>
            internal static int[] Compute(int[] frequencies, int maxBits)
            {
                int[] indices = new int[frequencies.Length];
                { // Init
                    for (int i = 0; i < indices.Length; i++)
                        indices[i] = i;
                }
                int[] data = new int[frequencies.Length];
                System.Array.Copy(frequencies, data, frequencies.Length);
                // Sorting the frequencies ascending and carrying symbol indices with them lets the
                // results be mapped back to the original symbols.
                System.Array.Sort(data, indices);

                int start = 0;
                while (start < data.Length && data[start] == 0) start++;
                int[] nonZero = new int[data.Length - start];
                System.Array.Copy(data, start, nonZero, 0, nonZero.Length);

                int[] symbols;
                if (nonZero.Length == 0) symbols = new int[0];
                else if (nonZero.Length == 1) symbols = new int[] { 1 };
                else symbols = ComputeSorted(nonZero, maxBits);

                int[] tmp = new int[frequencies.Length];
                for (int i = 0; i < symbols.Length; i++)
                    tmp[indices[i + start]] = symbols[i];
                return tmp;
            }

            /// <summary>
            /// Helper function.
            /// </summary>
            private static int[] ComputeSorted(int[] frequencies, int maxBits)
            {
                int n = frequencies.Length;
                // m[i] holds the ordered list of items available at level i, combining original
                // frequencies with merged pairs from the level below. This follows the
                // package-merge method.
                int[][] m = new int[maxBits][];
                m[0] = frequencies;
                // Adjacent items are paired in order; with an odd count, the last item is left
                // out.
                int[] tmp = new int[frequencies.Length / 2];
                for (int j = 0; j < tmp.Length; j++)
                    tmp[j] = frequencies[j * 2] + frequencies[j * 2 + 1];
                for (int i = 1; i < maxBits; i++)
                {
                    // Find relevant values for the next merge.
                    int[] relevant = Merge(tmp, frequencies);
                    m[i] = relevant;

                    tmp = new int[relevant.Length / 2];
                    for (int j = 0; j < tmp.Length; j++)
                        tmp[j] = relevant[j * 2] + relevant[j * 2 + 1];
                }

                // Extracting the actual answer.
                int[] res = new int[n];
                // 2(n-1) items are taken from the top level. At each lower level, the number of
                // merged pairs used sets how many items are taken next.
                int s = n - 1;
                for (int i = maxBits - 1; i >= 0; i--)
                {
                    int[] rel = m[i];
                    int idx = 0, next = 0;
                    for (int j = 0; j < s * 2; j++)
                    {
                        // Matches by value; sorted order makes the leaf symbols the leading
                        // entries. Each time a symbol is chosen, its code length grows by one.
                        if (next < frequencies.Length && frequencies[next] == rel[j])
                        {
                            res[next]++;
                            next++;
                        }
                        else idx++;
                    }
                    s = idx;
                }

                return res;
            }

            /// <summary>
            /// Helper function.
            /// </summary>
            private static int[] Merge(int[] first, int[] second)
            {
                // The result holds all elements of both inputs.
                int[] res = new int[first.Length + second.Length];
                int i = 0, j = 0, p = 0;

                while (i < first.Length)
                {
                    while (j < second.Length)
                    {
                        // Ties take elements from the second input first, so original leaves come
                        // before packages of equal weight.
                        if (first[i] < second[j])
                            break;
                        res[p++] = second[j++];
                        if (i >= first.Length)
                            break;
                    }
                    res[p++] = first[i++];
                }

                while (j < second.Length)
                    res[p++] = second[j++];
                return res;
            }
        }

        /// <summary>
        /// Pairs a code with its symbol for the tree build. Symbols are limited to ushort.
        /// </summary>
        private struct CodeEntry
        {
            internal HuffmanCode Code;
            internal ushort Symbol;
        }
    }
}
