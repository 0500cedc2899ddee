/*
 * A concrete InternalListBase whose only addition is a constructor that passes the capacity to the
 * base.
 */
namespace ElvaRo
{
    internal class InternalList : InternalListBase {
		public InternalList(int capacity) : base(capacity) {
		}
	}
}
