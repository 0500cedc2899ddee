// gtawy: declared nowhere; written from its callers (AnnotationBase (as FreeReason), DataCursorPolar, LanneRen.4, View3D.3), which name it in the
// global namespace: the reason for which draw data is freed. Only the members that they use.
internal enum gtawy
{
	jhwrg,
	jhwrh,
	jhwri,
	jhwrk,
	jhwrm,
	jhwrn
}
