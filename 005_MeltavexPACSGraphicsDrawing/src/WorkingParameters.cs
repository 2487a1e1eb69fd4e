/*
 * Declares session startup and window/level source choices, plus a flags enum of saved properties.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing
{
	public enum SessionStartup
	{
		AlwaysPrompt,
		AlwaysNew,
		AlwaysLast,
		PromptIfMultiple
	}

	public enum WindowLevelSource
	{
		Manual,
		Dicom,
		Histogram
	}

	[Flags]
	public enum SavedProperty
	{
		/// <summary>
		/// Each SavedProperty value is a distinct bit, so several can be ORed together; Layout |
		/// FixedView gives 0x11.
		/// </summary>
		None = 0,
		Layout = 0x01,
		LayoutSplits = 0x02,
		Actions = 0x04,
		AnnotationSettings = 0x08,
		FixedView = 0x10,
		ViewSettings = 0x20,
		VolumeSettingsMPR = 0x40,
		VolumeSettings3D = 0x80,
		VolumeSettingsEndo = 0x100
	}
}
