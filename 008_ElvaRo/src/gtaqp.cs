/*
 * Lets dictionaries key on gtaqq by delegating hashing to its GetHashCode and equality to qsoal.
 */
using System.Collections.Generic;

internal class gtaqp : EqualityComparer<gtaqq>
	{
		public gtaqp()
		{
		}

		public override int GetHashCode(gtaqq item)
		{
			return item.GetHashCode();
		}

		public override bool Equals(gtaqq first, gtaqq second)
		{
			return first.qsoal(second);
		}
	}
