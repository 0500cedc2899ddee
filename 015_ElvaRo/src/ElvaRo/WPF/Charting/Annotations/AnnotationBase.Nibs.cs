// Written from the caller (AnnotationRound.Init; declared in no part): the per-nib "defined" flags an annotation type may
// switch on, indexed by NIB. No part creates the array, so it stays null and AnnotationRound's guarded line leaves the nibs
// as the base class draws them.
namespace ElvaRo.WPF.Charting.Annotations
{
	public abstract partial class AnnotationBase
	{
		[System.NonSerialized]
		internal bool[] m_bNibsDefined;

		internal enum NIB
		{
			TOP_LEFT = 0
		}
	}
}
