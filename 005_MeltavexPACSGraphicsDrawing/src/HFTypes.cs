namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// For conversion from Hounsfield Units (HU) to densities (g/cm^3)
	/// </summary>
	public enum HU2DensityConversionMethod
	{
		None = 0,
		Schneider = 1,
		Beam = 2,
	}

	/// <summary>
	/// Statistical human body types that are defined by MC simulations....
	/// </summary>
	public enum HFType
	{
		None = 0,
		Bone = 1,
		Calculus = 2,
		Contrast = 3,
		Liver = 4,
		WhiteMatter = 5,
		GreyMatter = 6,
		Blood = 7,
		Muscle = 8,
		Kidney = 9,
		SpinalFluid = 10,
		Lung = 11,
		Water = 12,
		Fat = 13,
		Air = 14,
		Padding = 15,
		Body = 16
	}
}
