// Out of the build: a first-commit constructor of IntensityPointCopy (LightingChart.cs), kept verbatim. Nothing calls it and
// IntensityPointCopyGuaranteed is declared in no part.
	internal IntensityPointCopy(IntensityPointCopyGuaranteed GuaranteedIP )
	{
		X = GuaranteedIP.X;
		Y = GuaranteedIP.Y;
		Value = GuaranteedIP.Intensity;
	}
