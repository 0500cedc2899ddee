/*
 * Compresses bytes written to a stream into a block-structured, Huffman-coded bit stream, with
 * LZ-style back-references. DeflateOutputStream buffers small writes and hands chunks to
 * BlockWriter. BlockWriter turns each chunk into a symbol list with LzMatcher. It then picks
 * whichever of a stored, fixed-code or dynamic-code block it estimates to be smallest, and emits
 * it through BitWriter. LzMatcher keeps a sliding WindowBuffer and a HashChain whose position must
 * advance exactly once per window byte, so that chain distances equal window distances. The block
 * type values and stored-length key come from overridable static settings shared by every
 * BlockWriter.
 */
using System;
using System.IO;
using Lightning;

[Obsolete]
internal sealed class DeflateEncoder
{
	/// <summary>
	/// Write-only stream. Bytes gather in an 8192-byte buffer, and each flush of that buffer or
	/// each large write becomes one non-final block; the final block is written only on disposal
	/// through IDisposable.
	/// </summary>
	public sealed class DeflateOutputStream : Stream, IDisposable
	{
		private Stream baseStream;

		private bool leaveOpen;

		private bool isOpen;

		private BlockWriter writer;

		/// <summary>
		/// Holds at most 8192 bytes; pendingCount is the number of valid bytes at its front.
		/// </summary>
		private byte[] pending;

		private int pendingCount;

		public Stream BaseStream
		{
			get
			{
				return baseStream;
			}
		}

		public DeflateOutputStream(Stream stream)
			: this(stream, false)
		{
		}

		public DeflateOutputStream(Stream stream, bool leaveOpen)
		{
			baseStream = stream;
			this.leaveOpen = leaveOpen;
			isOpen = true;
			pending = new byte[8192];
			writer = new BlockWriter(stream);
		}

		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}

		public override bool CanRead
		{
			get
			{
				return false;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Length, Position and Seek report 0 and ignore their input, since the stream only moves
		/// forward.
		/// </summary>
		public override long Length
		{
			get
			{
				return 0L;
			}
		}

		public override long Position
		{
			get
			{
				return 0L;
			}
			set
			{
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return 0L;
		}

		public override void SetLength(long value)
		{
		}

		private void EnsureOpen()
		{
			if (!isOpen)
			{
				throw new InvalidOperationException("Stream is closed.");
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return 0;
		}

		/// <summary>
		/// Buffered bytes are flushed before a large write goes straight to the writer, so block
		/// order matches input order. Example: pendingCount 8000 and count 300 gives 8300 &gt;
		/// 8192, so the 8000 bytes become a block and the 300 start a fresh buffer.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			EnsureOpen();
			if (pendingCount + count > 8192)
			{
				FlushPending();
			}
			// Splits the write into blocks of at most MaxBlockSize, which LzMatcher's 65536-byte
			// window needs. Example: count 70000 gives blocks of 32768, 32768 and 4464.
			if (count >= 8192)
			{
				int written = 0;
				while (count - written > BlockWriter.MaxBlockSize)
				{
					writer.WriteBlock(buffer, offset + written, BlockWriter.MaxBlockSize, false);
					written += BlockWriter.MaxBlockSize;
				}
				writer.WriteBlock(buffer, offset + written, count - written, false);
				return;
			}
			Array.Copy(buffer, offset, pending, pendingCount, count);
			pendingCount += count;
			// A buffer that is exactly full is emitted at once rather than waiting for the next
			// write.
			if (pendingCount == 8192)
			{
				FlushPending();
			}
		}

		private void FlushPending()
		{
			if (pendingCount > 0)
			{
				writer.WriteBlock(pending, 0, pendingCount, false);
				pendingCount = 0;
			}
		}

		/// <summary>
		/// The empty stored block ends on a byte boundary, so every bit written so far reaches the
		/// base stream before it is flushed. After disposal this throws InvalidOperationException.
		/// </summary>
		public override void Flush()
		{
			EnsureOpen();
			if (pendingCount > 0)
			{
				FlushPending();
			}
			writer.WriteEmptyBlock(true, false);
			BaseStream.Flush();
		}

		/// <summary>
		/// With no pending bytes, a final fixed-code block holding only the end-of-block code
		/// closes the stream.
		/// </summary>
		private void WriteFinalBlock()
		{
			if (pendingCount > 0)
			{
				writer.WriteBlock(pending, 0, pendingCount, true);
			}
			else
			{
				writer.WriteEmptyBlock(false, true);
			}
		}

		/// <summary>
		/// Runs for calls through IDisposable, as a using statement makes. A direct call to the
		/// inherited public Dispose or Close goes to Stream's own methods and writes no final
		/// block. The isOpen check makes repeated calls write nothing more.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (isOpen)
			{
				WriteFinalBlock();
				pending = null;
				writer = null;
				if (!leaveOpen)
				{
					baseStream.Dispose();
					baseStream = null;
				}
				isOpen = false;
			}
			Dispose();
		}
	}

	/// <summary>
	/// Encodes one block per call onto a shared BitWriter. LzMatcher state carries over between
	/// calls, so matches may reach back into earlier blocks until Reset.
	/// </summary>
	public sealed class BlockWriter
	{
		public const int MaxBlockSize = 32768;

		private Stream stream;

		private BitWriter bits;

		private LzMatcher matcher;

		/// <summary>
		/// These static fields start at -1, meaning "use the built-in default". Setting one changes
		/// every BlockWriter, and setting it back to -1 restores the default.
		/// </summary>
		private static int blockTypeBits;

		private static int storedLengthKey;

		private static int storedBlockType;

		private static int fixedBlockType;

		private static int dynamicBlockType;

		public Stream Stream
		{
			get
			{
				return stream;
			}
		}

		public static int BlockTypeBits
		{
			get
			{
				if (blockTypeBits == -1)
				{
					return 4;
				}
				return blockTypeBits;
			}
			set
			{
				blockTypeBits = value;
			}
		}

		public static int StoredLengthKey
		{
			get
			{
				if (storedLengthKey == -1)
				{
					return 50818;
				}
				return storedLengthKey;
			}
			set
			{
				storedLengthKey = value;
			}
		}

		public static int StoredBlockType
		{
			get
			{
				if (storedBlockType == -1)
				{
					return 7;
				}
				return storedBlockType;
			}
			set
			{
				storedBlockType = value;
			}
		}

		public static int FixedBlockType
		{
			get
			{
				if (fixedBlockType == -1)
				{
					return 9;
				}
				return fixedBlockType;
			}
			set
			{
				fixedBlockType = value;
			}
		}

		public static int DynamicBlockType
		{
			get
			{
				if (dynamicBlockType == -1)
				{
					return 10;
				}
				return dynamicBlockType;
			}
			set
			{
				dynamicBlockType = value;
			}
		}

		public BlockWriter(Stream stream)
		{
			this.stream = stream;
			bits = new BitWriter(stream);
			matcher = new LzMatcher();
		}

		/// <summary>
		/// Walks the symbol layout that SymbolBuffer produces. An entry of 256 or below is one
		/// literal or end-of-block symbol. A larger entry starts a four-entry match of length code,
		/// length extra value, distance code and distance extra value, with two widths in
		/// ExtraBitCounts. extraBits sums those widths for the cost estimates.
		/// </summary>
		internal void CountFrequencies(SymbolBuffer symbols, out int[] literalCounts, out int[] distanceCounts, out int extraBits)
		{
			literalCounts = new int[286];
			distanceCounts = new int[30];
			extraBits = 0;
			int index = 0;
			int extraIndex = 0;
			while (index < symbols.Symbols.Count)
			{
				ushort symbol = (ushort)symbols.Symbols[index];
				literalCounts[symbol]++;
				if (symbol > 256)
				{
					distanceCounts[(ushort)symbols.Symbols[index + 2]]++;
					index += 4;
					extraBits += symbols.ExtraBitCounts[extraIndex] + symbols.ExtraBitCounts[extraIndex + 1];
					extraIndex += 2;
				}
				else
				{
					index++;
				}
			}
		}

		/// <summary>
		/// The stored form ends byte-aligned with 16 zero bits, which Flush relies on. The fixed
		/// form writes only the end-of-block code.
		/// </summary>
		public void WriteEmptyBlock(bool stored, bool isFinal)
		{
			bits.WriteFlag(isFinal);
			if (stored)
			{
				bits.WriteBits(StoredBlockType, BlockTypeBits);
				bits.AlignToByte();
				bits.WriteBits(0, 16);
			}
			else
			{
				bits.WriteBits(FixedBlockType, BlockTypeBits);
				HuffmanCode endCode = DeflateUtil.LiteralTable[256];
				bits.WriteCodeReversed(endCode.Value, endCode.Length);
			}
			if (isFinal)
			{
				bits.AlignToByte();
			}
		}

		/// <summary>
		/// Writes the length field as a 16-bit value XORed with StoredLengthKey, then copies the
		/// bytes straight to the stream, past the bit buffer.
		/// </summary>
		public void WriteStoredBlock(byte[] buffer, int offset, int count, bool isFinal)
		{
			bits.WriteFlag(isFinal);
			bits.WriteBits(StoredBlockType, BlockTypeBits);
			bits.AlignToByte();
			int lengthField = count ^ StoredLengthKey;
			bits.WriteBits((ushort)lengthField, 16);
			WriteRaw(buffer, offset, count);
		}

		/// <summary>
		/// Estimates the bit cost of each block form and writes the cheapest. The dynamic header is
		/// only estimated when the dynamic body alone beats both other forms.
		/// </summary>
		public void WriteBlock(byte[] buffer, int offset, int count, bool isFinal)
		{
			SymbolBuffer symbols = matcher.Process(buffer, offset, count);
			symbols.AddEndOfBlock();
			int[] literalCounts;
			int[] distanceCounts;
			int extraBits;
			CountFrequencies(symbols, out literalCounts, out distanceCounts, out extraBits);
			int[] literalLengths = DeflateUtil.ComputeCodeLengths(literalCounts);
			int[] distanceLengths = DeflateUtil.ComputeCodeLengths(distanceCounts);
			// Stored cost counts four header bytes plus the data, adjusted by the padding needed
			// to reach a byte boundary. Example: 100 bytes with PaddingBits 0 give 104*8+5 = 837
			// bits.
			int storedBits = (4 + count) * 8;
			if (bits.PaddingBits < 3)
			{
				storedBits += 5 + bits.PaddingBits;
			}
			else
			{
				storedBits += bits.PaddingBits - 3;
			}
			int dynamicBits = DeflateUtil.DotProduct(literalLengths, literalCounts) + DeflateUtil.DotProduct(distanceLengths, distanceCounts) + extraBits;
			int fixedBits = DeflateUtil.FixedCodeCost(literalCounts, distanceCounts) + extraBits;
			// Ties go against the dynamic form: equal cost keeps the fixed or stored form, which
			// needs no header.
			bool skipDynamic = fixedBits <= dynamicBits || storedBits <= dynamicBits;
			if (!skipDynamic)
			{
				int dynamicTotal = dynamicBits + EstimateDynamicHeaderBits(literalLengths, distanceLengths);
				skipDynamic = fixedBits <= dynamicTotal || storedBits <= dynamicTotal;
			}
			bool storedSmaller = storedBits < fixedBits;
			bits.WriteFlag(isFinal);
			// Stored is chosen only when it is strictly below fixed and dynamic was ruled out;
			// otherwise skipDynamic picks fixed over dynamic.
			if (storedSmaller & skipDynamic)
			{
				bits.WriteBits(StoredBlockType, BlockTypeBits);
				bits.AlignToByte();
				int lengthField = count ^ StoredLengthKey;
				bits.WriteBits(lengthField, 16);
				bits.AlignToByte();
				WriteRaw(buffer, offset, count);
			}
			else
			{
				HuffmanCode[] literalTree;
				HuffmanCode[] distanceTree;
				if (skipDynamic)
				{
					bits.WriteBits(FixedBlockType, BlockTypeBits);
					literalTree = DeflateUtil.LiteralTable;
					distanceTree = DeflateUtil.DistanceTable;
				}
				else
				{
					bits.WriteBits(DynamicBlockType, BlockTypeBits);
					WriteDynamicHeader(literalLengths, distanceLengths);
					literalTree = DeflateUtil.CreateCodeTable(literalLengths);
					distanceTree = DeflateUtil.CreateCodeTable(distanceLengths);
				}
				WriteSymbols(symbols, literalTree, distanceTree);
			}
			if (isFinal)
			{
				bits.AlignToByte();
			}
		}

		/// <summary>
		/// A new matcher drops the window and hash chain, so later blocks cannot refer to earlier
		/// data.
		/// </summary>
		public void Reset()
		{
			matcher = new LzMatcher();
		}

		/// <summary>
		/// Each code is bit-reversed before writing because BitWriter emits the least significant
		/// bit first. Extra values are written as plain bits only when their width is nonzero.
		/// </summary>
		private void WriteSymbols(SymbolBuffer symbols, HuffmanCode[] literalTree, HuffmanCode[] distanceTree)
		{
			int index = 0;
			int extraIndex = 0;
			while (index < symbols.Symbols.Count)
			{
				int symbol = (ushort)symbols.Symbols[index];
				if (symbol <= 256)
				{
					HuffmanCode literalCode = literalTree[symbol];
					bits.WriteCodeReversed(literalCode.Value, literalCode.Length);
					index++;
					continue;
				}
				HuffmanCode code = literalTree[symbol];
				bits.WriteCodeReversed(code.Value, code.Length);
				if (symbols.ExtraBitCounts[extraIndex] > 0)
				{
					bits.WriteBits((ushort)symbols.Symbols[index + 1], symbols.ExtraBitCounts[extraIndex]);
				}
				index += 2;
				extraIndex++;
				code = distanceTree[(ushort)symbols.Symbols[index]];
				bits.WriteCodeReversed(code.Value, code.Length);
				if (symbols.ExtraBitCounts[extraIndex] > 0)
				{
					bits.WriteBits((ushort)symbols.Symbols[index + 1], symbols.ExtraBitCounts[extraIndex]);
				}
				index += 2;
				extraIndex++;
			}
		}

		private void WriteRaw(byte[] buffer, int offset, int count)
		{
			Stream.Write(buffer, offset, count);
		}

		/// <summary>
		/// Trims trailing zero lengths, keeping at least 257 literal and 1 distance length. It
		/// joins both tables and run-length encodes them; a run entry of 16 or more is followed by
		/// its repeat value, hence the extra i++.
		/// </summary>
		private void WriteDynamicHeader(int[] literalLengths, int[] distanceLengths)
		{
			int[] codeLengthCounts = new int[19];
			int literalCount = 286;
			while (literalCount > 257 && literalLengths[literalCount - 1] == 0)
			{
				literalCount--;
			}
			int distanceCount = 30;
			while (distanceCount > 1 && distanceLengths[distanceCount - 1] == 0)
			{
				distanceCount--;
			}
			int[] combined = new int[literalCount + distanceCount];
			Array.Copy(literalLengths, 0, combined, 0, literalCount);
			Array.Copy(distanceLengths, 0, combined, literalCount, distanceCount);
			int[] runs = DeflateUtil.EncodeCodeLengths(combined, 0, combined.Length);
			for (int i = 0; i < runs.Length; i++)
			{
				codeLengthCounts[runs[i]]++;
				if (runs[i] >= 16)
				{
					i++;
				}
			}
			// Each code-length length is written in 3 bits below, so it must be at most 7.
			int[] codeLengths = DeflateUtil.ComputeCodeLengths(codeLengthCounts, 7);
			int[] order = DeflateUtil.CodeLengthOrder;
			int codeLengthCount = 19;
			// Trailing zero lengths in CodeLengthOrder are dropped, keeping at least 4 entries.
			while (codeLengthCount > 4 && codeLengths[order[codeLengthCount - 1]] == 0)
			{
				codeLengthCount--;
			}
			int literalHeader = literalCount - 257;
			int distanceHeader = distanceCount - 1;
			int codeLengthHeader = codeLengthCount - 4;
			HuffmanCode[] codeLengthTree = DeflateUtil.CreateCodeTable(codeLengths);
			// The counts are written as offsets from their minimums: 257, 1 and 4.
			bits.WriteBits(literalHeader, 5);
			bits.WriteBits(distanceHeader, 5);
			bits.WriteBits(codeLengthHeader, 4);
			for (int i = 0; i < codeLengthCount; i++)
			{
				bits.WriteBits(codeLengths[order[i]], 3);
			}
			for (int i = 0; i < runs.Length; i++)
			{
				int run = runs[i];
				HuffmanCode code = codeLengthTree[run];
				bits.WriteCodeReversed(code.Value, code.Length);
				if (run >= 16)
				{
					i++;
					bits.WriteBits(runs[i], DeflateUtil.GetRepeatExtraBits(run));
				}
			}
		}

		/// <summary>
		/// Mirrors WriteDynamicHeader's size without writing anything. It run-encodes the literal
		/// and distance tables separately, so it can differ from the real header, which encodes
		/// them joined.
		/// </summary>
		private int EstimateDynamicHeaderBits(int[] literalLengths, int[] distanceLengths)
		{
			int[] codeLengthCounts = new int[19];
			int extraBits = 0;
			int literalCount = 286;
			while (literalCount > 257 && literalLengths[literalCount - 1] == 0)
			{
				literalCount--;
			}
			int[] literalRuns = DeflateUtil.EncodeCodeLengths(literalLengths, 0, literalCount);
			for (int i = 0; i < literalRuns.Length; i++)
			{
				codeLengthCounts[literalRuns[i]]++;
				if (literalRuns[i] >= 16)
				{
					extraBits += DeflateUtil.GetRepeatExtraBits(literalRuns[i]);
					i++;
				}
			}
			int distanceCount = 30;
			while (distanceCount > 1 && distanceLengths[distanceCount - 1] == 0)
			{
				distanceCount--;
			}
			int[] distanceRuns = DeflateUtil.EncodeCodeLengths(distanceLengths, 0, distanceCount);
			for (int i = 0; i < distanceRuns.Length; i++)
			{
				codeLengthCounts[distanceRuns[i]]++;
				if (distanceRuns[i] >= 16)
				{
					extraBits += DeflateUtil.GetRepeatExtraBits(distanceRuns[i]);
					i++;
				}
			}
			int[] codeLengths = DeflateUtil.ComputeCodeLengths(codeLengthCounts);
			int treeBits = DeflateUtil.DotProduct(codeLengthCounts, codeLengths);
			int[] order = DeflateUtil.CodeLengthOrder;
			int codeLengthCount = 19;
			while (codeLengthCount > 4 && codeLengths[order[codeLengthCount - 1]] == 0)
			{
				codeLengthCount--;
			}
			int codeLengthHeader = codeLengthCount - 4;
			// 14 covers the 5+5+4 bits of count fields, plus 3 bits per code-length entry.
			// Example: 19 entries give 14+57 = 71 bits before the tree and repeat bits.
			return 14 + (codeLengthHeader + 4) * 3 + treeBits + extraBits;
		}

		static BlockWriter()
		{
			blockTypeBits = -1;
			storedLengthKey = -1;
			storedBlockType = -1;
			fixedBlockType = -1;
			dynamicBlockType = -1;
		}
	}

	/// <summary>
	/// Match-search tuning. MaxLazy bounds lazy evaluation, NiceLength stops a search early, with 0
	/// turning matching off, and MaxChain caps chain steps, which shrink once GoodLength is
	/// reached.
	/// </summary>
	private sealed class MatchSettings
	{
		public static readonly MatchSettings Default;

		public int GoodLength;

		public int MaxLazy;

		public int NiceLength;

		public int MaxChain;

		static MatchSettings()
		{
			Default = new MatchSettings
			{
				GoodLength = 8,
				MaxLazy = 32,
				NiceLength = 128,
				MaxChain = 256
			};
		}
	}

	/// <summary>
	/// Keeps up to 65536 bytes of window, of which the last 32768 stay as history, and turns each
	/// new chunk into literals and back-references.
	/// </summary>
	private sealed class LzMatcher
	{
		private WindowBuffer window;

		private HashChain chain;

		private MatchSettings settings;

		/// <summary>
		/// Window index of the first byte not yet inserted into or skipped in the hash chain. The
		/// last two bytes of a chunk wait here because hashing reads three bytes.
		/// </summary>
		private int hashedUpTo;

		internal MatchSettings Settings
		{
			get
			{
				return settings;
			}
		}

		internal LzMatcher()
			: this(MatchSettings.Default)
		{
		}

		internal LzMatcher(MatchSettings settings)
		{
			this.settings = settings;
			window = new WindowBuffer(65536);
			chain = new HashChain(32768);
			hashedUpTo = 0;
		}

		/// <summary>
		/// Adds bytes to the window without hashing them; the next Process inserts them through
		/// InsertRange.
		/// </summary>
		public void Append(byte[] buffer, int offset, int count)
		{
			if (window.Length + count > window.Capacity)
			{
				int shift = window.Length - 32768;
				window.Discard(shift);
				if (hashedUpTo < shift)
				{
					chain.Skip(shift - hashedUpTo);
					hashedUpTo = 0;
				}
				else
				{
					hashedUpTo -= shift;
				}
			}
			window.Append(buffer, offset, count);
		}

		public SymbolBuffer Process(byte[] buffer, int offset, int count)
		{
			// When the chunk would not fit, the window drops all but its last 32768 bytes. With
			// count at most 32768 the result then fits exactly. Example: Length 60000 and count
			// 8000 give shift 27232. Bytes dropped before being hashed are skipped in the chain to
			// keep its position aligned.
			if (window.Length + count > window.Capacity)
			{
				int shift = window.Length - 32768;
				window.Discard(shift);
				if (hashedUpTo < shift)
				{
					chain.Skip(shift - hashedUpTo);
					hashedUpTo = 0;
				}
				else
				{
					hashedUpTo -= shift;
				}
			}
			int start = window.Length;
			window.Append(buffer, offset, count);
			// Hashes the bytes deferred from the previous chunk, now that the bytes following them
			// are present.
			if (hashedUpTo < start)
			{
				chain.InsertRange(window.Data, hashedUpTo, start - hashedUpTo);
			}
			if (Settings.NiceLength > 0)
			{
				return FindMatches(chain, window.Data, start, count, out hashedUpTo);
			}
			return CopyLiterals(window.Data, start, count);
		}

		/// <summary>
		/// Emits count literals and leaves the hash chain and hashedUpTo unchanged.
		/// </summary>
		private SymbolBuffer CopyLiterals(byte[] data, int start, int count)
		{
			SymbolBuffer symbols = new SymbolBuffer();
			for (int i = 0; i < count; i++)
			{
				symbols.AddLiteral(data[i]);
			}
			return symbols;
		}

		/// <summary>
		/// Lazy matching. Before taking a match shorter than MaxLazy, it checks whether the next
		/// position has a longer one. If so it emits a literal now and reuses that longer match on
		/// the next step.
		/// </summary>
		private SymbolBuffer FindMatches(HashChain chain, byte[] data, int start, int count, out int hashedEnd)
		{
			SymbolBuffer symbols = new SymbolBuffer();
			object pendingMatch = null;
			int position = 0;
			// A hash needs three bytes, so the last two positions are emitted below as literals
			// without being hashed.
			while (position < count - 2)
			{
				HashChain.ChainCursor cursor = chain.Find(data, start + position);
				if (cursor != null)
				{
					object found;
					if (pendingMatch != null)
					{
						found = pendingMatch;
						pendingMatch = null;
					}
					else
					{
						found = FindLongestMatch(data, start, count, position, cursor, 3);
					}
					Match match = (Match)found;
					bool useMatch = match.Length >= 3;
					// The next position must match at least one byte longer to replace the current
					// match.
					if (useMatch && position < count - 3 && match.Length < settings.MaxLazy)
					{
						HashChain.ChainCursor nextCursor = chain.Find(data, start + position + 1);
						if (nextCursor != null)
						{
							Match nextMatch = FindLongestMatch(data, start, count, position + 1, nextCursor, match.Length + 1);
							if (nextMatch.Length > match.Length)
							{
								pendingMatch = nextMatch;
								useMatch = false;
							}
						}
					}
					if (useMatch)
					{
						// Only the first matched position is hashed; the rest are skipped so that
						// chain positions still advance one per byte. The distance equals the
						// cursor distance, since match.Position is position minus it.
						symbols.AddMatch(position - match.Position, match.Length);
						chain.Insert(data, start + position);
						position += match.Length;
						chain.Skip(match.Length - 1);
						continue;
					}
				}
				symbols.AddLiteral(data[start + position]);
				chain.Insert(data, start + position);
				position++;
			}
			// Window index reached by hashing; Process stores it in hashedUpTo.
			hashedEnd = start + position;
			for (; position < count; position++)
			{
				symbols.AddLiteral(data[start + position]);
			}
			return symbols;
		}

		/// <summary>
		/// Walks the chain from newest to oldest candidate and returns length 0 with position -1
		/// when nothing matches. Equal lengths replace the best, so ties prefer the farther
		/// candidate.
		/// </summary>
		private Match FindLongestMatch(byte[] data, int start, int count, int position, HashChain.ChainCursor cursor, int minLength)
		{
			int chainLimit = settings.MaxChain;
			int bestLength = 0;
			int bestPosition = -1;
			int steps = 0;
			// Checks the byte just past the length to beat first, which rejects candidates that
			// cannot improve cheaply.
			int compareAt = minLength - 1;
			int current = start + position;
			while (cursor.MoveNext())
			{
				int length = 0;
				int candidate = position - cursor.Distance;
				// Stops when the block has no byte at compareAt, since no candidate could then
				// beat the best.
				if (position + compareAt >= count)
				{
					break;
				}
				int candidateStart = start + candidate;
				if (data[candidateStart + compareAt] == data[current + compareAt])
				{
					// Matches are capped at 258 bytes and never run past the chunk.
					while (length < 258 && position + length < count && data[candidateStart + length] == data[current + length])
					{
						length++;
					}
					if (length >= bestLength)
					{
						bestLength = length;
						compareAt = length;
						bestPosition = candidate;
						if (bestLength >= settings.NiceLength)
						{
							break;
						}
					}
					// Runs on every further matching candidate, so the limit keeps shrinking: 256,
					// 64, 16 and so on.
					if (bestLength >= settings.GoodLength)
					{
						chainLimit >>= 2;
					}
				}
				if (++steps >= chainLimit)
				{
					break;
				}
			}
			return new Match { Length = bestLength, Position = bestPosition };
		}

		private struct Match
		{
			public int Position;

			public int Length;
		}
	}

	/// <summary>
	/// heads holds the latest absolute position for each one-byte hash, with 65535 meaning empty.
	/// links, indexed by position modulo windowSize, holds the distance back to the previous
	/// position with the same hash, with 0 ending the chain.
	/// </summary>
	private sealed class HashChain
	{
		private int windowSize;

		private ushort[] links;

		private int[] heads;

		private int position;

		internal HashChain(int windowSize)
		{
			this.windowSize = windowSize;
			links = new ushort[this.windowSize];
			heads = new int[256];
			for (int i = 0; i < 256; i++)
			{
				heads[i] = 65535;
			}
		}

		internal void Reset()
		{
			position = 0;
			for (int i = 0; i < 256; i++)
			{
				heads[i] = 65535;
			}
		}

		/// <summary>
		/// The cursor's first distance runs from the next insert position to the newest entry with
		/// the same hash.
		/// </summary>
		internal ChainCursor Find(byte[] data, int offset)
		{
			int hash = Hash(data, offset);
			if (heads[hash] == 65535)
			{
				return null;
			}
			if (position - heads[hash] <= windowSize)
			{
				return new ChainCursor(this, position - heads[hash]);
			}
			return null;
		}

		internal void Insert(byte[] data, int offset)
		{
			int hash = Hash(data, offset);
			int slot = position % windowSize;
			if (heads[hash] == 65535 || position - heads[hash] >= windowSize)
			{
				links[slot] = 0;
			}
			else
			{
				links[slot] = (ushort)(position - heads[hash]);
			}
			heads[hash] = position;
			position = position + 1;
			// At 2^24 positions, everything shifts down by a multiple of windowSize so that link
			// slots stay valid. Heads older than the shift become 0. Example: 16777216 minus
			// 16744448 leaves position 32768.
			if (position >= 16777216)
			{
				int rebase = position - windowSize;
				rebase -= rebase % windowSize;
				for (int i = 0; i < heads.Length; i++)
				{
					if (heads[i] >= rebase)
					{
						heads[i] -= rebase;
					}
					else
					{
						heads[i] = 0;
					}
				}
				position -= rebase;
			}
		}

		internal void InsertRange(byte[] data, int offset, int count)
		{
			for (int i = 0; i < count; i++)
			{
				Insert(data, offset + i);
			}
		}

		/// <summary>
		/// Advances the position without linking, keeping positions aligned with window bytes that
		/// were not hashed.
		/// </summary>
		internal void Skip(int count)
		{
			position += count;
		}

		/// <summary>
		/// Sum of three bytes, wrapped to 0 through 255. Example: 200+100+10 = 310 gives 54.
		/// </summary>
		private static int Hash(byte[] data, int offset)
		{
			return (byte)(data[offset] + data[offset + 1] + data[offset + 2]);
		}

		internal sealed class ChainCursor
		{
			private HashChain chain;

			private int distance;

			private int state;

			internal int Distance
			{
				get
				{
					return distance;
				}
			}

			internal ChainCursor(HashChain chain, int distance)
			{
				this.chain = chain;
				this.distance = distance;
			}

			/// <summary>
			/// The first call yields the head distance. Later calls add the link stored at the
			/// candidate's slot and end on a 0 link or once the distance passes windowSize.
			/// </summary>
			internal bool MoveNext()
			{
				if (state == 0)
				{
					state = 1;
					return true;
				}
				if (state == 1)
				{
					ushort step = chain.links[(chain.position - distance) % chain.windowSize];
					if (step != 0)
					{
						distance += step;
						if (distance <= chain.windowSize)
						{
							return true;
						}
					}
					state = 2;
				}
				return false;
			}
		}
	}

	/// <summary>
	/// Fixed-capacity byte window. Append does no bounds check, so callers must make room first.
	/// </summary>
	private sealed class WindowBuffer
	{
		private int capacity;

		private byte[] data;

		private int length;

		public byte[] Data
		{
			get
			{
				return data;
			}
		}

		public int Capacity
		{
			get
			{
				return capacity;
			}
		}

		public int Length
		{
			get
			{
				return length;
			}
		}

		public WindowBuffer(int capacity)
		{
			this.capacity = capacity;
			data = new byte[capacity];
			length = 0;
		}

		public void Append(byte[] buffer, int offset, int count)
		{
			Array.Copy(buffer, offset, data, length, count);
			length += count;
		}

		/// <summary>
		/// Moves the remaining bytes to the front, so indices shift down by count.
		/// </summary>
		public void Discard(int count)
		{
			Array.Copy(data, count, data, 0, Length - count);
			length -= count;
		}

		public void Clear()
		{
			length = 0;
		}
	}

	/// <summary>
	/// Symbols holds literals, the end-of-block value 256 and four-entry matches. ExtraBitCounts
	/// holds two widths per match. InputLength counts source bytes covered.
	/// </summary>
	public sealed class SymbolBuffer
	{
		internal int InputLength;

		internal IntList Symbols = new IntList();

		internal IntList ExtraBitCounts = new IntList();

		public SymbolBuffer()
		{
		}

		public void AddLiteral(byte value)
		{
			Symbols.Add(value);
			InputLength++;
		}

		/// <summary>
		/// Adds length code, length extra, distance code and distance extra in the order that
		/// WriteSymbols and CountFrequencies read.
		/// </summary>
		public void AddMatch(int distance, int length)
		{
			int lengthCode;
			int lengthExtra;
			int lengthExtraBits;
			int distanceCode = default(int);
			int distanceExtra = default(int);
			int distanceExtraBits = default(int);
			DeflateUtil.FindLengthCode(length, out lengthCode, out lengthExtra, out lengthExtraBits);
			DeflateUtil.FindDistanceCode(distance, out distanceCode, out distanceExtra, out distanceExtraBits);
			Symbols.Add((ushort)lengthCode);
			Symbols.Add((ushort)lengthExtra);
			ExtraBitCounts.Add((byte)lengthExtraBits);
			Symbols.Add((ushort)distanceCode);
			Symbols.Add((ushort)distanceExtra);
			ExtraBitCounts.Add((byte)distanceExtraBits);
			InputLength += length;
		}

		internal void AddEndOfBlock()
		{
			Symbols.Add(256);
		}
	}

	/// <summary>
	/// Packs bits least significant first. After each call fewer than 8 bits remain buffered.
	/// </summary>
	private sealed class BitWriter
	{
		private uint bitBuffer;

		private int bitCount;

		private Stream output;

		internal Stream Stream
		{
			get
			{
				return output;
			}
		}

		/// <summary>
		/// Bits needed to reach the next byte boundary. Example: 3 buffered bits give 29 % 8 = 5.
		/// </summary>
		internal int PaddingBits
		{
			get
			{
				return (32 - bitCount) % 8;
			}
		}

		internal BitWriter(Stream stream)
		{
			output = stream;
		}

		internal void WriteFlag(bool flag)
		{
			int value;
			if (flag)
			{
				value = 1;
			}
			else
			{
				value = 0;
			}
			WriteBits(value, 1);
		}

		/// <summary>
		/// The value must fit in count bits, because higher bits are not masked and would land in
		/// later positions; a negative value throws OverflowException. Whole bytes go out as soon
		/// as eight bits gather.
		/// </summary>
		internal void WriteBits(int value, int count)
		{
			uint buffer = bitBuffer | checked((uint)value) << bitCount;
			int total = bitCount + count;
			while (total >= 8)
			{
				Stream.WriteByte((byte)buffer);
				buffer >>= 8;
				total -= 8;
			}
			bitBuffer = buffer;
			bitCount = total;
		}

		/// <summary>
		/// Reverses the low length bits so that the code's most significant bit is emitted first.
		/// Example: 110 of length 3 becomes 011.
		/// </summary>
		internal void WriteCodeReversed(int code, int length)
		{
			int reversed = 0;
			for (int i = length - 1; i >= 0; i--)
			{
				reversed <<= 1;
				reversed |= code & 1;
				code >>= 1;
			}
			WriteBits(reversed, length);
		}

		/// <summary>
		/// Pads the partial byte with zero bits.
		/// </summary>
		internal void AlignToByte()
		{
			if (bitCount > 0)
			{
				Stream.WriteByte((byte)bitBuffer);
				bitBuffer = 0u;
				bitCount = 0;
			}
		}
	}
}
