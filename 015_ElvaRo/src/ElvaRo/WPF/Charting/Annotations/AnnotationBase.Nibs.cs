// The per-nib "defined" flags an annotation type may switch on, indexed by NIB (AnnotationRound.Init reads them).
// Nothing creates the array, so it stays null and AnnotationRound's guarded line leaves the nibs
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
