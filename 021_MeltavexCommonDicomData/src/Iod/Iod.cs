using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Represents Enhanced MR Image Functional Groups Macros Module.
	/// <para>
	/// Base Element: MRImageFrameTypeSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: MR Image Frame Type Sequence.
	/// Tag: (0018,9226).
	/// </para>
	/// <para>
	/// Base Element: MRTimingAndRelatedParametersSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: MR Timing And Related Parameters Sequence.
	/// Tag: (0018,9112).
	/// </para>
	/// <para>
	/// Base Element: MRFOVGeometrySequence
	/// Base VR: SQ
	/// Description: This Functional Group defines MR Field of View Geometry for a single frame in a Multi-frame dataset. The Attribute Name can be changed to MR FOV/Geometry in a future edition of this Standard.
	/// Attribute Name: MR FOV/Geometry Sequence.
	/// Tag: (0018,9125).
	/// </para>
	/// <para>
	/// Base Element: MREchoSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: MR Echo Sequence.
	/// Tag: (0018,9114).
	/// </para>
	/// <para>
	/// Base Element: MRModifierSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: MR Modifier Sequence.
	/// Tag: (0018,9115).
	/// </para>
	/// <para>
	/// Base Element: MRImagingModifierSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: MR Imaging Modifier Sequence.
	/// Tag: (0018,9124).
	/// </para>
	/// <para>
	/// Base Element: MRReceiveCoilSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: MR Receive Coil Sequence.
	/// Tag: (0018,9042).
	/// </para>
	/// <para>
	/// Base Element: MRTransmitCoilSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: MR Transmit Coil Sequence.
	/// Tag: (0018,9049).
	/// </para>
	/// <para>
	/// Base Element: MRDiffusionSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: MR Diffusion Sequence.
	/// Tag: (0018,9117).
	/// </para>
	/// <para>
	/// Base Element: MRAveragesSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: MR Averages Sequence.
	/// Tag: (0018,9119).
	/// </para>
	/// <para>
	/// Base Element: MRSpatialSaturationSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: MR Spatial Saturation Sequence.
	/// Tag: (0018,9205).
	/// </para>
	/// <para>
	/// Base Element: MRMetaboliteMapSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: MR Metabolite Map Sequence.
	/// Tag: (0018,9219).
	/// </para>
	/// <para>
	/// Base Element: MRVelocityEncodingSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: MR Velocity Encoding Sequence.
	/// Tag: (0018,9197).
	/// </para>
	/// </summary>
	public sealed class EnhMRImageFunctionalGroupMacrosModuleIOD : SQIOD
	{
		public EnhMRImageFunctionalGroupMacrosModuleIOD(VrDictionary.Tags tag)
			: base(tag) {}
		
		public EnhMRImageFunctionalGroupMacrosModuleIOD(Element e)
			: base(e) {}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRImageFrameTypeSequence
		/// Base VR: SQ
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Image Frame Type Sequence.
		/// Tag: (0018,9226).
		/// </remarks>
		public CodeSequenceMacroIOD MRImageFrameTypeSequence
		{
			get
			{
				// The first read creates an empty sequence element, so a getter call alone adds
				// the attribute to the dataset. The wrapper returned is always bound to an
				// element.
				if (!e.Exists(VrDictionary.Tags.MRImageFrameTypeSequence))
				{
					e.Add(new Element(VrDictionary.Tags.MRImageFrameTypeSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MRImageFrameTypeSequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FrameType
		/// Base VR: CS
		/// VM: 1-3
		/// Description: 
		/// Attribute Name: Frame Type.
		/// Tag: (0008,9007).
		/// </remarks>
		public StringList FrameType
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.FrameType))
				{
					e.Add(new Element(VrDictionary.Tags.FrameType, Meltavex.Common.DicomData.VR.CS));
				}
				return new StringList(e.GetSequenceElement(VrDictionary.Tags.FrameType));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRTimingAndRelatedParametersSequence
		/// Base VR: SQ
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Timing And Related Parameters Sequence.
		/// Tag: (0018,9112).
		/// </remarks>
		public CodeSequenceMacroIOD MRTimingRelatedParametersSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MRTimingAndRelatedParametersSequence))
				{
					e.Add(new Element(VrDictionary.Tags.MRTimingAndRelatedParametersSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MRTimingAndRelatedParametersSequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: RepetitionTime
		/// Base VR: DS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Repetition Time.
		/// Tag: (0018,0080).
		/// </remarks>
		public decimal RepetitionTime
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.RepetitionTime);
			}
			set
			{
				SetDecimal(VrDictionary.Tags.RepetitionTime, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FlipAngle
		/// Base VR: DS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Flip Angle.
		/// Tag: (0018,1314).
		/// </remarks>
		public decimal FlipAngle
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.FlipAngle);
			}
			set
			{
				SetDecimal(VrDictionary.Tags.FlipAngle, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: EchoTrainLength
		/// Base VR: IS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Echo Train Length.
		/// Tag: (0018,9081).
		/// </remarks>
		public int EchoTrainLength
		{
			get
			{
				return GetInteger(VrDictionary.Tags.EchoTrainLength);
			}
			set
			{
				SetInteger(VrDictionary.Tags.EchoTrainLength, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: RFEchoTrainLength
		/// Base VR: IS
		/// VM: 1
		/// Description: 
		/// Attribute Name: RF Echo Train Length.
		/// Tag: (0018,9152).
		/// </remarks>
		public int RFEchoTrainLength
		{
			get
			{
				return GetInteger(VrDictionary.Tags.RFEchoTrainLength);
			}
			set
			{
				SetInteger(VrDictionary.Tags.RFEchoTrainLength, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: GradientEchoTrainLength
		/// Base VR: IS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Gradient Echo Train Length.
		/// Tag: (0018,9153).
		/// </remarks>
		public int GradientEchoTrainLength
		{
			get
			{
				return GetInteger(VrDictionary.Tags.GradientEchoTrainLength);
			}
			set
			{
				SetInteger(VrDictionary.Tags.GradientEchoTrainLength, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRFOVGeometrySequence
		/// Base VR: SQ
		/// VM: 1
		/// Description: This Functional Group defines MR Field of View Geometry for a single frame in a Multi-frame dataset. The Attribute Name can be changed to MR FOV/Geometry in a future edition of this Standard.
		/// Attribute Name: MR FOV/Geometry Sequence.
		/// Tag: (0018,9125).
		/// </remarks>
		public CodeSequenceMacroIOD MRFOVGeometrySequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MRFovGeometrySequence))
				{
					e.Add(new Element(VrDictionary.Tags.MRFovGeometrySequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MRFovGeometrySequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: InPlanePhaseEncodingDirection
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: In-plane Phase Encoding Direction.
		/// Tag: (0018,9231).
		/// </remarks>
		public string InPlanePhaseEncodingDirection
		{
			get
			{
				return GetString(VrDictionary.Tags.InPlanePhaseEncodingDirection);
			}
			set
			{
				// A null string is rejected. To clear the text, pass an empty string instead.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.InPlanePhaseEncodingDirection, Meltavex.Common.DicomData.VR.CS, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRAcquisitionFrequencyEncodingSteps
		/// Base VR: US
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Acquisition Frequency Encoding Steps.
		/// Tag: (0018,9232).
		/// </remarks>
		public int MRAcquisitionFrequencyEncodingSteps
		{
			get
			{
				return GetUShort(VrDictionary.Tags.MRAcquisitionFrequencyEncodingSteps);
			}
			set
			{
				// The int is cast to ushort, so values outside 0..65535 wrap. For example, -1 is
				// stored as 65535.
				SetUShort(VrDictionary.Tags.MRAcquisitionFrequencyEncodingSteps, (ushort) value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRAcquisitionPhaseEncodingStepsInPlane
		/// Base VR: US
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Acquisition Phase Encoding Steps In-plane.
		/// Tag: (0018,9231).
		/// </remarks>
		public int MRAcquisitionPhaseEncodingStepsInPlane
		{
			get
			{
				return GetUShort(VrDictionary.Tags.MRAcquisitionPhaseEncodingStepsInPlane);
			}
			set
			{
				SetUShort(VrDictionary.Tags.MRAcquisitionPhaseEncodingStepsInPlane, (ushort) value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRAcquisitionPhaseEncodingStepsOutOfPlane
		/// Base VR: US
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Acquisition Phase Encoding Steps Out-of-plane.
		/// Tag: (0018,9232).
		/// </remarks>
		public int MRAcquisitionPhaseEncodingStepsOutOfPlane
		{
			get
			{
				return GetUShort(VrDictionary.Tags.MRAcquisitionPhaseEncodingStepsOutOfPlane);
			}
			set
			{
				SetUShort(VrDictionary.Tags.MRAcquisitionPhaseEncodingStepsOutOfPlane, (ushort) value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: PercentSampling
		/// Base VR: DS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Percent Sampling.
		/// Tag: (0018,9093).
		/// </remarks>
		public decimal PercentSampling
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.PercentSampling);
			}
			set
			{
				SetDecimal(VrDictionary.Tags.PercentSampling, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: PercentPhaseFieldofView
		/// Base VR: DS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Percent Phase Field of View.
		/// Tag: (0018,9094).
		/// </remarks>
		public decimal PercentPhaseFieldofView
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.PercentPhaseFieldOfView);
			}
			set
			{
				SetDecimal(VrDictionary.Tags.PercentPhaseFieldOfView, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MREchoSequence
		/// Base VR: SQ
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Echo Sequence.
		/// Tag: (0018,9114).
		/// </remarks>
		public CodeSequenceMacroIOD MREchoSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MREchoSequence))
				{
					e.Add(new Element(VrDictionary.Tags.MREchoSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MREchoSequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: EffectiveEchoTime
		/// Base VR: FD
		/// VM: 1
		/// Description: 
		/// Attribute Name: Effective Echo Time.
		/// Tag: (0018,9082).
		/// </remarks>
		public double EffectiveEchoTime
		{
			get
			{
				return GetDouble(VrDictionary.Tags.EffectiveEchoTime);
			}
			set
			{
				SetDouble(VrDictionary.Tags.EffectiveEchoTime, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRModifierSequence
		/// Base VR: SQ
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Modifier Sequence.
		/// Tag: (0018,9115).
		/// </remarks>
		public CodeSequenceMacroIOD MRModifierSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MRModifierSequence))
				{
					e.Add(new Element(VrDictionary.Tags.MRModifierSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MRModifierSequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: InversionRecovery
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Inversion Recovery.
		/// Tag: (0018,9009).
		/// </remarks>
		public bool InversionRecovery
		{
			get
			{
				// Any stored text other than YES (after trimming and upper-casing) reads as false.
				// This includes NO, an empty value and unknown codes.
				if (this.GetString(VrDictionary.Tags.InversionRecovery).Trim().ToUpper() == "YES")
					return true;
				else
					return false;
			}
			set
			{
				// Only the two codes YES and NO are written for a boolean.
				string s = value ? "YES" : "NO";
				e.Add(new Element(VrDictionary.Tags.InversionRecovery, Meltavex.Common.DicomData.VR.CS, s));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: InversionTimes
		/// Base VR: FD
		/// VM: 1-n
		/// Description: 
		/// Attribute Name: Inversion Times.
		/// Tag: (0018,9079).
		/// </remarks>
		public DoubleList InversionTimes
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.InversionTimes))
				{
					e.Add(new Element(VrDictionary.Tags.InversionTimes, Meltavex.Common.DicomData.VR.FD));
				}
				return new DoubleList(e.GetSequenceElement(VrDictionary.Tags.InversionTimes));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FlowCompensation
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Flow Compensation.
		/// Tag: (0018,9043).
		/// </remarks>
		public string FlowCompensation
		{
			get
			{
				return GetString(VrDictionary.Tags.FlowCompensation);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.FlowCompensation, Meltavex.Common.DicomData.VR.CS, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FlowCompensationDirection
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Flow Compensation Direction.
		/// Tag: (0018,9044).
		/// </remarks>
		public string FlowCompensationDirection
		{
			get
			{
				return GetString(VrDictionary.Tags.FlowCompensationDirection);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.FlowCompensationDirection, Meltavex.Common.DicomData.VR.CS, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: Spoiling
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Spoiling.
		/// Tag: (0018,9016).
		/// </remarks>
		public string Spoiling
		{
			get
			{
				return GetString(VrDictionary.Tags.Spoiling);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.Spoiling, Meltavex.Common.DicomData.VR.CS, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: T2Preparation
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: T2 Preparation.
		/// Tag: (0018,9120).
		/// </remarks>
		public bool T2PreparedPulseSequence
		{
			get
			{
				if (this.GetString(VrDictionary.Tags.T2Preparation).Trim().ToUpper() == "YES")
					return true;
				else
					return false;
			}
			set
			{
				string s = value ? "YES" : "NO";
				e.Add(new Element(VrDictionary.Tags.T2Preparation, Meltavex.Common.DicomData.VR.CS, s));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: SpectrallySelectedExcitation
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Spectrally Selected Excitation.
		/// Tag: (0018,9169).
		/// </remarks>
		public string SpectrallySelectedExcitation
		{
			get
			{
				return GetString(VrDictionary.Tags.SpectrallySelectedExcitation);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.SpectrallySelectedExcitation, Meltavex.Common.DicomData.VR.CS, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: SpatialPreSaturation
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Spatial Pre-saturation.
		/// Tag: (0018,9170).
		/// </remarks>
		public string SpatialPreSaturation
		{
			get
			{
				return GetString(VrDictionary.Tags.SpatialPreSaturation);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.SpatialPreSaturation, Meltavex.Common.DicomData.VR.CS, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: PartialFourier
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Partial Fourier.
		/// Tag: (0018,9081).
		/// </remarks>
		public bool PartialFourier
		{
			get
			{
				if (this.GetString(VrDictionary.Tags.PartialFourier).Trim().ToUpper() == "YES")
					return true;
				else
					return false;
			}
			set
			{
				string s = value ? "YES" : "NO";
				e.Add(new Element(VrDictionary.Tags.PartialFourier, Meltavex.Common.DicomData.VR.CS, s));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: PartialFourierDirection
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Partial Fourier Direction.
		/// Tag: (0018,9036).
		/// </remarks>
		public string PartialFourierDirection
		{
			get
			{
				return GetString(VrDictionary.Tags.PartialFourierDirection);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.PartialFourierDirection, Meltavex.Common.DicomData.VR.CS, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: ParallelAcquisition
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Parallel Acquisition.
		/// Tag: (0018,9026).
		/// </remarks>
		public bool ParallelAcquisition
		{
			get
			{
				if (this.GetString(VrDictionary.Tags.ParallelAcquisition).Trim().ToUpper() == "YES")
					return true;
				else
					return false;
			}
			set
			{
				string s = value ? "YES" : "NO";
				e.Add(new Element(VrDictionary.Tags.ParallelAcquisition, Meltavex.Common.DicomData.VR.CS, s));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: ParallelAcquisitionTechnique
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Parallel Acquisition Technique.
		/// Tag: (0018,9127).
		/// </remarks>
		public string ParallelAcquisitionTechnique
		{
			get
			{
				return GetString(VrDictionary.Tags.ParallelAcquisitionTechnique);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.ParallelAcquisitionTechnique, Meltavex.Common.DicomData.VR.CS, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: ParallelReductionFactorInPlane
		/// Base VR: FD
		/// VM: 1
		/// Description: 
		/// Attribute Name: Parallel Reduction Factor In-plane.
		/// Tag: (0018,9185).
		/// </remarks>
		public double ParallelReductionFactorInPlane
		{
			get
			{
				return GetDouble(VrDictionary.Tags.ParallelReductionFactorInPlane);
			}
			set
			{
				SetDouble(VrDictionary.Tags.ParallelReductionFactorInPlane, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: ParallelReductionFactorOutOfPlane
		/// Base VR: FD
		/// VM: 1
		/// Description: 
		/// Attribute Name: Parallel Reduction Factor Out-of-plane.
		/// Tag: (0018,9159).
		/// </remarks>
		public double ParallelReductionFactorOutOfPlane
		{
			get
			{
				return GetDouble(VrDictionary.Tags.ParallelReductionFactorOutOfPlane);
			}
			set
			{
				SetDouble(VrDictionary.Tags.ParallelReductionFactorOutOfPlane, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: ParallelReductionFactorSecondInPlane
		/// Base VR: FD
		/// VM: 1
		/// Description: 
		/// Attribute Name: Parallel Reduction Factor Second In-plane.
		/// Tag: (0018,9160).
		/// </remarks>
		public double ParallelReductionFactorSecondInPlane
		{
			get
			{
				return GetDouble(VrDictionary.Tags.ParallelReductionFactorSecondInPlane);
			}
			set
			{
				SetDouble(VrDictionary.Tags.ParallelReductionFactorSecondInPlane, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRImagingModifierSequence
		/// Base VR: SQ
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Imaging Modifier Sequence.
		/// Tag: (0018,9124).
		/// </remarks>
		public CodeSequenceMacroIOD MRImagingModifierSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MRImagingModifierSequence))
				{
					e.Add(new Element(VrDictionary.Tags.MRImagingModifierSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MRImagingModifierSequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRReceiveCoilSequence
		/// Base VR: SQ
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Receive Coil Sequence.
		/// Tag: (0018,9042).
		/// </remarks>
		public CodeSequenceMacroIOD MRReceiveCoilSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MRReceiveCoilSequence))
				{
					e.Add(new Element(VrDictionary.Tags.MRReceiveCoilSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MRReceiveCoilSequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRTransmitCoilSequence
		/// Base VR: SQ
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Transmit Coil Sequence.
		/// Tag: (0018,9049).
		/// </remarks>
		public CodeSequenceMacroIOD MRTransmitCoilSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MRTransmitCoilSequence))
				{
					e.Add(new Element(VrDictionary.Tags.MRTransmitCoilSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MRTransmitCoilSequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRDiffusionSequence
		/// Base VR: SQ
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Diffusion Sequence.
		/// Tag: (0018,9117).
		/// </remarks>
		public CodeSequenceMacroIOD MRDiffusionSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MRDiffusionSequence))
				{
					e.Add(new Element(VrDictionary.Tags.MRDiffusionSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MRDiffusionSequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRAveragesSequence
		/// Base VR: SQ
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Averages Sequence.
		/// Tag: (0018,9119).
		/// </remarks>
		public CodeSequenceMacroIOD MRAveragesSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MRAveragesSequence))
				{
					e.Add(new Element(VrDictionary.Tags.MRAveragesSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MRAveragesSequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: NumberofAverages
		/// Base VR: DS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Number of Averages.
		/// Tag: (0018,0083).
		/// </remarks>
		public decimal NumberofAverages
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.NumberOfAverages);
			}
			set
			{
				SetDecimal(VrDictionary.Tags.NumberOfAverages, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRSpatialSaturationSequence
		/// Base VR: SQ
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Spatial Saturation Sequence.
		/// Tag: (0018,9205).
		/// </remarks>
		public CodeSequenceMacroIOD MRSpatialSaturationSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MRSpatialSaturationSequence))
				{
					e.Add(new Element(VrDictionary.Tags.MRSpatialSaturationSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MRSpatialSaturationSequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRMetaboliteMapSequence
		/// Base VR: SQ
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Metabolite Map Sequence.
		/// Tag: (0018,9219).
		/// </remarks>
		public CodeSequenceMacroIOD MRMetaboliteMapSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MRMetaboliteMapSequence))
				{
					e.Add(new Element(VrDictionary.Tags.MRMetaboliteMapSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MRMetaboliteMapSequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MRVelocityEncodingSequence
		/// Base VR: SQ
		/// VM: 1
		/// Description: 
		/// Attribute Name: MR Velocity Encoding Sequence.
		/// Tag: (0018,9197).
		/// </remarks>
		public CodeSequenceMacroIOD MRVelocityEncodingSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MRVelocityEncodingSequence))
				{
					e.Add(new Element(VrDictionary.Tags.MRVelocityEncodingSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MRVelocityEncodingSequence));
			}
		}
	}

	/// <summary>
	/// Represents Exposed Area
	/// <para>
	/// Element: ExposedArea
	/// Tag: (30A,42).
	/// </para>
	/// </summary>
	public sealed class ExposedAreaIOD : IDisposable
	{
		private Element baseElement;
		private bool owned;
		
		/// <remarks>
		/// Element: ExposedArea
		/// Tag: (30A,42).
		/// VR: US.
		/// VM: 2.
		/// Description: The extent of the area to be exposed in the row and column dimensions. This area should correspond to one of the apertures of the Beam Limiting Devices.
		/// </remarks>
		public Element BaseElement
		{
			get
			{
				return baseElement;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// The tag check keeps the wrapper bound to an Exposed Area element. Other elements
				// are rejected.
				if (value.Tag != VrDictionary.Tags.ExposedArea)
				{
					throw new ApplicationException("Invalid Element Exposed Area");
				}
				baseElement = value;
			}
		}
		
		public bool Owned
		{
			get
			{
				return owned;
			}
			set
			{
				owned = value;
			}
		}
		
		public ExposedAreaIOD(Element e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			// Only an Exposed Area element is accepted, so RowDimension and ColumnDimension always
			// index that element's values.
			if (e.Tag != VrDictionary.Tags.ExposedArea)
			{
				throw new ApplicationException("Invalid element for Exposed Area");
			}
			this.baseElement = e;
			// A wrapper never owns an element it is handed. Ownership, and so disposal, passes
			// only when Owned is set explicitly.
			this.owned = false;
		}
		
		/// <remarks>
		/// Element: RowDimension
		/// Element: ExposedArea
		/// Tag: (30A,42).
		/// VR: US.
		/// VM: 1.
		/// Description: The extent of the exposed area in the row dimension. This expected to be equal to Primary Dosimeter Unit Size defing the entrance dosimeter size.
		/// </remarks>
		public int RowDimension
		{
			get
			{
				// Row Dimension is the first of the two values, so an element with no values reads
				// as 0.
				if (this.baseElement.VM == 0)
				{
					return 0;
				}
				else
				{
					string s = this.baseElement.ValuesLocal[0].ToString();
					if (s.Length > 0)
					{
						// Values are read back as text and parsed with the invariant culture, so
						// the result does not depend on the machine locale. An empty string gives
						// 0 instead of a parse error.
						return int.Parse(s, NumberStyles.Any, NumberFormatInfo.InvariantInfo);
					}
					return 0;
				}
			}
			set
			{
				if (this.baseElement == null)
				{
					this.baseElement = new Element(VrDictionary.Tags.ExposedArea, Meltavex.Common.DicomData.VR.US);
				}
				if (this.baseElement.VM > 0)
				{
					// The value is cast to ushort, so anything outside 0..65535 wraps without an
					// error. For example, 70000 is stored as 4464.
					this.baseElement.SetValue(0, (ushort) value);
				}
				else
				{
					this.baseElement.Add((ushort) value);
				}
			}
		}
		
		/// <remarks>
		/// Element: ColumnDimension
		/// Element: ExposedArea
		/// Tag: (30A,42).
		/// VR: US.
		/// VM: 1.
		/// Description: The extent of the exposed area in the column dimension. This expected to be equal to Primary Dosimeter Unit Size defing the entrance dosimeter size.
		/// </remarks>
		public int ColumnDimension
		{
			get
			{
				// Column Dimension is the second value, so it reads as 0 until two values are
				// present.
				if (this.baseElement.VM < 2)
				{
					return 0;
				}
				else
				{
					string s = this.baseElement.ValuesLocal[1].ToString();
					if (s.Length > 0)
					{
						return int.Parse(s, NumberStyles.Any, NumberFormatInfo.InvariantInfo);
					}
					return 0;
				}
			}
			set
			{
				if (this.baseElement == null)
				{
					this.baseElement = new Element(VrDictionary.Tags.ExposedArea, Meltavex.Common.DicomData.VR.US);
				}
				// Index 1 is overwritten only when a second value already exists.
				if (this.baseElement.VM > 1)
				{
					this.baseElement.SetValue(1, (ushort) value);
				}
				else
				{
					this.baseElement.Add((ushort) value);
				}
			}
		}
		
		/// <summary>
		/// The element is disposed only when this wrapper owns it. The constructor clears Owned, so
		/// a wrapped element stays the caller's to dispose unless Owned is set.
		/// </summary>
		public void Dispose()
		{
			if (owned)
				((Model) this.baseElement).Dispose();
		}
	}

	/// <summary>
	/// Represents Exposure Sequence.
	/// <para>
	/// Base Element: ExposureSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: Exposure Sequence.
	/// Tag: (300A,296).
	/// </para>
	/// <para>
	/// Base Element: BeamLimitingDeviceSequence
	/// Base VR: SQ
	/// Description: Defines the geometrical parameters of the beam limitting devices.
	/// Attribute Name: Beam Limiting Device Sequence.
	/// Tag: (300A,2A4).
	/// </para>
	/// <para>
	/// Base Element: ApplicatorSequence
	/// Base VR: SQ
	/// Description: Defines the geometrical parameters of the Applicator.
	/// Attribute Name: Applicator Sequence.
	/// Tag: (300A,389).
	/// </para>
	/// <para>
	/// Base Element: BlockSequence
	/// Base VR: SQ
	/// Description: Defines the geometrical parameters of a beam limiting shield.
	/// Attribute Name: Block Sequence.
	/// Tag: (300A,F4).
	/// </para>
	/// </summary>
	public sealed class ExposureSequenceIOD : SQIOD
	{
		/// <remarks>
		/// Element: ExposureSequence
		/// Tag: (300A,296).
		/// </remarks>
		public ExposureSequenceIOD()
			: base(VrDictionary.Tags.ExposureSequence) {}
		
		public ExposureSequenceIOD(Element e)
			: base(e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			// Only an Exposure Sequence element is accepted, so the property tags below resolve
			// inside the right sequence.
			if (e.Tag != VrDictionary.Tags.ExposureSequence)
			{
				throw new ApplicationException("Invalid Element for Exposure_Sequence");
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: ReferencedFrameNumbers
		/// Base VR: US
		/// VM: 1-n
		/// Description: 
		/// Attribute Name: Referenced Frame Number(s).
		/// Tag: (3002,2A3).
		/// </remarks>
		public IntegerList ReferencedFrameNumbers
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.ReferencedFrameNumbers))
				{
					e.Add(new Element(VrDictionary.Tags.ReferencedFrameNumbers, Meltavex.Common.DicomData.VR.US));
				}
				return new IntegerList(e.GetSequenceElement(VrDictionary.Tags.ReferencedFrameNumbers));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: KVP
		/// Base VR: DS
		/// VM: 1
		/// Description: 
		/// Attribute Name: KVP.
		/// Tag: (0018,60).
		/// </remarks>
		public decimal KVP
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.Kvp);
			}
			set
			{
				SetDecimal(VrDictionary.Tags.Kvp, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: XrayTubeCurrent
		/// Base VR: IS
		/// VM: 1
		/// Description: 
		/// Attribute Name: X-Ray Tube Current.
		/// Tag: (0018,1151).
		/// </remarks>
		public int XrayTubeCurrent
		{
			get
			{
				return GetInteger(VrDictionary.Tags.XrayTubeCurrent);
			}
			set
			{
				SetInteger(VrDictionary.Tags.XrayTubeCurrent, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: ExposureTime
		/// Base VR: IS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Exposure Time.
		/// Tag: (0018,1150).
		/// </remarks>
		public int ExposureTime
		{
			get
			{
				return GetInteger(VrDictionary.Tags.ExposureTime);
			}
			set
			{
				SetInteger(VrDictionary.Tags.ExposureTime, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: MetersetExposure
		/// Base VR: DS
		/// VM: 1-n
		/// Description: 
		/// Attribute Name: Meterset Exposure.
		/// Tag: (300A,134).
		/// </remarks>
		public DecimalList MetersetExposure
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MetersetExposure))
				{
					e.Add(new Element(VrDictionary.Tags.MetersetExposure, Meltavex.Common.DicomData.VR.DS));
				}
				return new DecimalList(e.GetSequenceElement(VrDictionary.Tags.MetersetExposure));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: DiaphragmPosition
		/// Base VR: DS
		/// VM: 4
		/// Description: 
		/// Attribute Name: Diaphragm Position.
		/// Tag: (300A,11A).
		/// </remarks>
		public DecimalList DiaphragmPosition
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.DiaphragmPosition))
				{
					e.Add(new Element(VrDictionary.Tags.DiaphragmPosition, Meltavex.Common.DicomData.VR.DS));
				}
				return new DecimalList(e.GetSequenceElement(VrDictionary.Tags.DiaphragmPosition));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: BeamLimitingDeviceSequence
		/// Base VR: SQ
		/// VM: 1-n
		/// Description: Defines the geometrical parameters of the beam limitting devices.
		/// Attribute Name: Beam Limiting Device Sequence.
		/// Tag: (300A,2A4).
		/// </remarks>
		public BeamLimitingDeviceSequenceIOD BeamLimitingDeviceSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.BeamLimitingDeviceSequence))
				{
					e.Add(new Element(VrDictionary.Tags.BeamLimitingDeviceSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new BeamLimitingDeviceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.BeamLimitingDeviceSequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: ApplicatorSequence
		/// Base VR: SQ
		/// VM: 0-1
		/// Description: Defines the geometrical parameters of the Applicator.
		/// Attribute Name: Applicator Sequence.
		/// Tag: (300A,389).
		/// </remarks>
		public ApplicatorSequenceIOD ApplicatorSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.ApplicatorSequence))
				{
					e.Add(new Element(VrDictionary.Tags.ApplicatorSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new ApplicatorSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ApplicatorSequence));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: NumberOfBlocks
		/// Base VR: IS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Number of Blocks.
		/// Tag: (300A,F0).
		/// </remarks>
		public string NumberOfBlocks
		{
			get
			{
				return GetString(VrDictionary.Tags.NumberOfBlocks);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Number of Blocks is handled as text with IS VR, so the caller must supply the
				// integer string itself.
				SetString(VrDictionary.Tags.NumberOfBlocks, Meltavex.Common.DicomData.VR.IS, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: BlockSequence
		/// Base VR: SQ
		/// VM: 1-n
		/// Description: Defines the geometrical parameters of a beam limiting shield.
		/// Attribute Name: Block Sequence.
		/// Tag: (300A,F4).
		/// </remarks>
		public BlockSequenceIOD BlockSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.BlockSequence))
				{
					e.Add(new Element(VrDictionary.Tags.BlockSequence, Meltavex.Common.DicomData.VR.SQ));
				}
				return new BlockSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.BlockSequence));
			}
		}
	}

	/// <summary>
	/// Represents File Set Identification Module.
	/// <para>
	/// Base Element: FileSetID
	/// Base VR: CS
	/// Description: The user defined identifier for the collections of DICOM Files.
	/// Note: While this is a user defined identifier, when using DICOM media for interchange (on the CD-R medium), this identifier can not be modified by the user. On this medium, the media creator automatically creates the File-set ID by copying the name of the referenced CD-ROM file set.
	/// Attribute Name: File-set ID.
	/// Tag: (0004,1130).
	/// </para>
	/// <para>
	/// Base Element: FileSetDescriptorFileId
	/// Base VR: CS
	/// Description: Contains the name of the file collection that is employed to contain the information to be shared offline. This file name is mapped by the File Storage Service to a Physical File Name to access an actual file.
	/// Attribute Name: File-set Descriptor File ID.
	/// Tag: (0004,1141).
	/// </para>
	/// <para>
	/// Base Element: SpecificCharacterSetOfFileSetDescriptorFile
	/// Base VR: CS
	/// Description: If the file-set descriptor file contains any Basic Directory Records with VRs of SH (e.g., File-set ID), then the Specific Character Set of the file-set descriptor file is specified by this optional descriptor followed by the default character repertoire (ISO-IR 6).
	/// Attribute Name: Specific Character Set of File-set Descriptor File.
	/// Tag: (0004,1142).
	/// </para>
	/// </summary>
	public sealed class FileSetIdentificationModule : IODLegacy
	{
		public FileSetIdentificationModule() : base() {}
		
		public FileSetIdentificationModule(ElementList el)
			: base(el) {}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FileSetID
		/// Base VR: CS
		/// VM: 0-1
		/// Description: The user defined identifier for the collections of DICOM Files.
		/// Note: While this is a user defined identifier, when using DICOM media for interchange (on the CD-R medium), this identifier can not be modified by the user. On this medium, the media creator automatically creates the File-set ID by copying the name of the referenced CD-ROM file set.
		/// Attribute Name: File-set ID.
		/// Tag: (0004,1130).
		/// </remarks>
		public string FileSetID
		{
			get
			{
				return GetString(VrDictionary.Tags.FileSetId);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.FileSetId, Meltavex.Common.DicomData.VR.CS, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FileSetDescriptorFileId
		/// Base VR: CS
		/// VM: 1-8
		/// Description: Contains the name of the file collection that is employed to contain the information to be shared offline. This file name is mapped by the File Storage Service to a Physical File Name to access an actual file.
		/// Attribute Name: File-set Descriptor File ID.
		/// Tag: (0004,1141).
		/// </remarks>
		public StringList FileSetDescriptorFileID
		{
			get
			{
				// As with the sequence getters, reading this list adds an empty CS element when
				// the attribute is absent.
				if (!BaseElementList.Exists(VrDictionary.Tags.FileSetDescriptorFileId))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.FileSetDescriptorFileId, Meltavex.Common.DicomData.VR.CS));
				}
				return new StringList(BaseElementList.Get(VrDictionary.Tags.FileSetDescriptorFileId));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: SpecificCharacterSetOfFileSetDescriptorFile
		/// Base VR: CS
		/// VM: 0-1
		/// Description: If the file-set descriptor file contains any Basic Directory Records with VRs of SH (e.g., File-set ID), then the Specific Character Set of the file-set descriptor file is specified by this optional descriptor followed by the default character repertoire (ISO-IR 6).
		/// Attribute Name: Specific Character Set of File-set Descriptor File.
		/// Tag: (0004,1142).
		/// </remarks>
		public CharacterSet SpecificCharacterSetOfFileSetDescriptorFile
		{
			get
			{
				if (!BaseElementList.Exists(VrDictionary.Tags.SpecificCharacterSetOfFileSetDescriptorFile))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.SpecificCharacterSetOfFileSetDescriptorFile, Meltavex.Common.DicomData.VR.CS));
				}
				return new CharacterSet(BaseElementList.Get(VrDictionary.Tags.SpecificCharacterSetOfFileSetDescriptorFile));
			}
		}
	}

	/// <summary>
	/// Represents Filter Pass Band
	/// <para>
	/// Element: FilterPassBand
	/// Tag: (202,20).
	/// </para>
	/// </summary>
	public sealed class FilterPassBandIOD
	{
		private Element baseElement;
		
		/// <remarks>
		/// Element: FilterPassBand
		/// Tag: (202,20).
		/// VR: US.
		/// VM: 2.
		/// Description: (0202,0020) Filter Pass Band. The real part of the Pass Band, the imaginary part is assume to be zero.
		/// </remarks>
		public FilterPassBandIOD() {}
		
		public FilterPassBandIOD(Element e)
		{
			// The element is stored without a null or tag check. The caller must pass a Filter
			// Pass Band element holding ushort values.
			this.baseElement = e;
		}
		
		/// <remarks>
		/// Element: Shorter
		/// Element: FilterPassBand
		/// Tag: (202,20).
		/// VR: US.
		/// VM: 1.
		/// Description: The bandwidth of the shorter edge of the filter rectangle. This value for a Hi Pass filter should be zero.
		/// </remarks>
		public int Shorter
		{
			get
			{
				if (this.baseElement.VM == 0)
				{
					return 0;
				}
				else
				{
					// The stored value is unboxed as ushort, so the element must hold ushort
					// values, not int or boxed int.
					return (ushort) this.baseElement.GetValue(0);
				}
			}
			set
			{
				// Shorter is the first value, so an empty element gets it appended and an existing
				// one is overwritten in place.
				if (this.baseElement.VM == 0)
				{
					this.baseElement.Add((ushort) value);
				}
				else
				{
					this.baseElement.SetValue(0, (ushort) value);
				}
			}
		}
		
		/// <remarks>
		/// Element: Longer
		/// Element: FilterPassBand
		/// Tag: (202,20).
		/// VR: US.
		/// VM: 1.
		/// Description: The bandwidth of the longer edge of the filter rectangle. This value for a Lo Pass filter should be zero.
		/// </remarks>
		public int Longer
		{
			get
			{
				// Longer is the second value, so it reads as 0 until the element holds at least
				// two values.
				if (this.baseElement.VM < 2)
				{
					return 0;
				}
				else
				{
					return (ushort) this.baseElement.GetValue(1);
				}
			}
			set
			{
				// With no values yet, a zero placeholder goes in first so that Longer lands at
				// index 1 and Shorter keeps index 0. For example, setting Longer to 40 on an empty
				// element stores 0, 40.
				if (this.baseElement.VM == 0)
				{
					this.baseElement.Add((ushort) 0);
					this.baseElement.Add((ushort) value);
				}
				else if (this.baseElement.VM == 1)
				{
					// With only Shorter present, appending puts the new value at index 1.
					this.baseElement.Add((ushort) value);
				}
				else
				{
					this.baseElement.SetValue(1, (ushort) value);
				}
			}
		}
	}

	/// <summary>
	/// Represents Fixation Device Sequence.
	/// <para>
	/// Base Element: FixationDeviceSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: Fixation Device Sequence.
	/// Tag: (300A,390).
	/// </para>
	/// </summary>
	public sealed class FixationDeviceSequenceIOD : SQIOD
	{
		public FixationDeviceSequenceIOD()
			: base(VrDictionary.Tags.FixationDeviceSequence) {}
		
		public FixationDeviceSequenceIOD(Element e)
			: base(e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			// Only a Fixation Device Sequence element is accepted by this wrapper.
			if (e.Tag != VrDictionary.Tags.FixationDeviceSequence)
			{
				throw new ApplicationException("Invalid Element for Fixation_Device_Sequence");
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FixationDeviceType
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Fixation Device Type.
		/// Tag: (300A,391).
		/// </remarks>
		public string FixationDeviceType
		{
			get
			{
				return GetString(VrDictionary.Tags.FixationDeviceType);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.FixationDeviceType, Meltavex.Common.DicomData.VR.CS, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FixationDeviceLabel
		/// Base VR: SH
		/// VM: 1
		/// Description: 
		/// Attribute Name: Fixation Device Label.
		/// Tag: (300A,392).
		/// </remarks>
		public string FixationDeviceLabel
		{
			get
			{
				return GetString(VrDictionary.Tags.FixationDeviceLabel);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.FixationDeviceLabel, Meltavex.Common.DicomData.VR.SH, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FixationDeviceDescription
		/// Base VR: ST
		/// VM: 1
		/// Description: 
		/// Attribute Name: Fixation Device Description.
		/// Tag: (300A,393).
		/// </remarks>
		public string FixationDeviceDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.FixationDeviceDescription);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.FixationDeviceDescription, Meltavex.Common.DicomData.VR.ST, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FixationDevicePosition
		/// Base VR: SH
		/// VM: 1
		/// Description: 
		/// Attribute Name: Fixation Device Position.
		/// Tag: (300A,394).
		/// </remarks>
		public string FixationDevicePosition
		{
			get
			{
				return GetString(VrDictionary.Tags.FixationDevicePosition);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.FixationDevicePosition, Meltavex.Common.DicomData.VR.SH, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FixationDevicePitchAngle
		/// Base VR: FL
		/// VM: 1
		/// Description: 
		/// Attribute Name: Fixation Device Pitch Angle.
		/// Tag: (300A,397).
		/// </remarks>
		public FloatList FixationDevicePitchAngle
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.FixationDevicePitchAngle))
				{
					e.Add(new Element(VrDictionary.Tags.FixationDevicePitchAngle, Meltavex.Common.DicomData.VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.FixationDevicePitchAngle));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FixationDeviceRollAngle
		/// Base VR: FL
		/// VM: 1
		/// Description: 
		/// Attribute Name: Fixation Device Roll Angle.
		/// Tag: (300A,398).
		/// </remarks>
		public FloatList FixationDeviceRollAngle
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.FixationDeviceRollAngle))
				{
					e.Add(new Element(VrDictionary.Tags.FixationDeviceRollAngle, Meltavex.Common.DicomData.VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.FixationDeviceRollAngle));
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: AccessoryCode
		/// Base VR: LO
		/// VM: 1
		/// Description: 
		/// Attribute Name: Accessory Code.
		/// Tag: (300A,399).
		/// </remarks>
		public string AccessoryCode
		{
			get
			{
				return GetString(VrDictionary.Tags.AccessoryCode);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.AccessoryCode, Meltavex.Common.DicomData.VR.LO, value);
			}
		}
	}

	
	/// <summary>
	/// Represents a list of IEEE float32 values.
	/// </summary>
	public sealed class FloatList : IList<float>
	{
		private Element baseElement;
		
		/// <summary>
		/// The Element associated with the data.
		/// </summary>
		public Element BaseElement
		{
			get
			{
				return baseElement;
			}
		}
		
		/// <summary>
		/// Creates the IODElement from an Element.
		/// </summary>
		/// <param name="e">The element to create the IODElement from.</param>
		public FloatList(Element e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			// Values are cast to float on every read, so only an FL element is accepted. Any other
			// VR is rejected here instead of failing later at a cast.
			if (e.VR != VR.FL)
			{
				throw new IncompatibleTypeException();
			}
			baseElement = e;
		}
		/// <summary>
		///  Gets the position in the list of the specified item.
		/// </summary>
		/// <param name="item">The item to look for.</param>
		/// <returns>The index in the list of the specified item.  Returns -1 if not found.</returns>
		int IList<float>.IndexOf(float item)
		{
			// The explicit interface members forward to the same element values as the public
			// members, so both views always agree.
			return baseElement.ValuesLocal.IndexOf(item);
		}
		
		/// <summary>
		/// Insert a value at the specified location.
		/// </summary>
		/// <param name="index">The 0-based position in the list.</param>
		/// <param name="item">The item to add to the list.</param>
		void IList<float>.Insert(int index, float item)
		{
			baseElement.ValuesLocal.Insert(index, item);
		}
		
		/// <summary>
		/// Removes the item at the specified position.
		/// </summary>
		/// <param name="index">The 0-based position in the list.</param>
		void IList<float>.RemoveAt(int index)
		{
			baseElement.ValuesLocal.RemoveAt(index);
		}
		
		/// <summary>
		/// Indexer for the list.  Can set and get values by position.
		/// </summary>
		float IList<float>.this[int index]
		{
			get
			{
				return (float) baseElement.ValuesLocal[index];
			}
			set
			{
				baseElement.ValuesLocal[index] = value;
			}
		}
		
		/// <summary>
		/// Adds the value to the end of the list.
		/// </summary>
		/// <param name="item">The item to add to the list.</param>
		void ICollection<float>.Add(float item)
		{
			baseElement.ValuesLocal.Add(item);
		}
		
		/// <summary>
		/// Clears the list of all items.
		/// </summary>
		void ICollection<float>.Clear()
		{
			baseElement.ValuesLocal.Clear();
		}
		
		/// <summary>
		/// Returns true if the item passed in is also in the list.
		/// </summary>
		/// <param name="item">The item to look for.</param>
		/// <returns>True if the item is in the list, false that the item is not in the list.</returns>
		bool ICollection<float>.Contains(float item)
		{
			return baseElement.ValuesLocal.Contains(item);
		}
		
		/// <summary>
		/// Copies the contents of the list in to an array.
		/// </summary>
		/// <param name="array">The array to copy the list into.</param>
		/// <param name="arrayIndex">The index of the array to begin copying to.</param>
		void ICollection<float>.CopyTo(float[] array, int arrayIndex)
		{
			baseElement.ValuesLocal.CopyTo(array, arrayIndex);
		}
		
		/// <summary>
		/// The number of items currently in the list.
		/// </summary>
		int ICollection<float>.Count
		{
			get
			{
				return baseElement.ValuesLocal.Count;
			}
		}
		
		/// <summary>
		/// Returns whether or not the list can be modified.
		/// </summary>
		bool ICollection<float>.IsReadOnly
		{
			get
			{
				return baseElement.ValuesLocal.IsReadOnly;
			}
		}
		
		/// <summary>
		/// Remove an item from the list
		/// </summary>
		/// <param name="item">The item to remove from the list.</param>
		/// <returns>True if removal succeeds, false if the item is not in the list.</returns>
		bool ICollection<float>.Remove(float item)
		{
			// Contains is checked first so the method can report whether anything was removed,
			// since the result of the underlying Remove is not used.
			if (baseElement.ValuesLocal.Contains(item))
			{
				baseElement.ValuesLocal.Remove(item);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Gets a generic enumerator to enumerate over the list.
		/// </summary>
		/// <returns>An enumerator for the list.</returns>
		IEnumerator<float> IEnumerable<float>.GetEnumerator()
		{
			return new FloatListEnumerator(baseElement);
		}
		
		/// <summary>
		/// Gets an enumerator to enumerate over the list.
		/// </summary>
		/// <returns>An enumerator for the list.</returns>
		IEnumerator IEnumerable.GetEnumerator() {
			return new FloatListEnumerator(baseElement);
		}
		
		/// <summary>
		///  Gets the position in the list of the specified item.
		/// </summary>
		/// <param name="item">The item to look for.</param>
		/// <returns>The index in the list of the specified item.  Returns -1 if not found.</returns>
		public int IndexOf(float item)
		{
			return baseElement.ValuesLocal.IndexOf(item);
		}
		
		/// <summary>
		/// Insert a value at the specified location.
		/// </summary>
		/// <param name="index">The 0-based position in the list.</param>
		/// <param name="item">The item to add to the list.</param>
		public void Insert(int index, float item)
		{
			baseElement.ValuesLocal.Insert(index, item);
		}
		
		/// <summary>
		/// Removes the item at the specified position.
		/// </summary>
		/// <param name="index">The 0-based position in the list.</param>
		public void RemoveAt(int index)
		{
			baseElement.ValuesLocal.RemoveAt(index);
		}
		
		/// <summary>
		/// Indexer for the list.  Can set and get values by position.
		/// </summary>
		public float this[int index]
		{
			get
			{
				return (float) baseElement.ValuesLocal[index];
			}
			set
			{
				baseElement.ValuesLocal[index] = value;
			}
		}
		
		/// <summary>
		/// Adds the value to the end of the list.
		/// </summary>
		/// <param name="item">The item to add to the list.</param>
		public void Add(float item)
		{
			baseElement.ValuesLocal.Add(item);
		}
		
		/// <summary>
		/// Clears the list of all items.
		/// </summary>
		public void Clear()
		{
			baseElement.ValuesLocal.Clear();
		}
		
		/// <summary>
		/// Returns true if the item passed in is also in the list.
		/// </summary>
		/// <param name="item">The item to look for.</param>
		/// <returns>True if the item is in the list, false that the item is not in the list.</returns>
		public bool Contains(float item)
		{
			return baseElement.ValuesLocal.Contains(item);
		}
		
		/// <summary>
		/// Copies the contents of the list in to an array.
		/// </summary>
		/// <param name="array">The array to copy the list into.</param>
		/// <param name="arrayIndex">The index of the array to begin copying to.</param>
		public void CopyTo(float[] array, int arrayIndex)
		{
			baseElement.ValuesLocal.CopyTo(array, arrayIndex);
		}
		
		/// <summary>
		/// The number of items currently in the list.
		/// </summary>
		public int Count
		{
			get
			{
				return baseElement.ValuesLocal.Count;
			}
		}
		
		/// <summary>
		/// Returns whether or not the list can be modified.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return baseElement.ValuesLocal.IsReadOnly;
			}
		}
		
		/// <summary>
		/// Remove an item from the list
		/// </summary>
		/// <param name="item">The item to remove from the list.</param>
		/// <returns>True if removal succeeds, false if the item is not in the list.</returns>
		public bool Remove(float item)
		{
			if (baseElement.ValuesLocal.Contains(item))
			{
				baseElement.ValuesLocal.Remove(item);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Gets an enumerator to enumerate over the list.
		/// </summary>
		/// <returns>An enumerator for the list.</returns>
		public IEnumerator<float> GetEnumerator() {
			return new FloatListEnumerator(baseElement);
		}
		
		internal class FloatListEnumerator : IEnumerator<float>
		{
			private Element baseElement;
			private IEnumerator valueEnumerator;
			
			public FloatListEnumerator(Element e)
			{
				baseElement = e;
				// The enumerator walks the element's live values, so changing the list while
				// enumerating affects what it sees.
				valueEnumerator = baseElement.GetValueEnumerator();
			}
			
			float IEnumerator<float>.Current
			{
				get
				{
					// Each stored value is unboxed as float, which relies on the FL check made in
					// the constructor.
					return (float) valueEnumerator.Current;
				}
			}
			
			void IDisposable.Dispose()
			{
				// Dispose only drops the references. The enumerator is unusable afterwards and the
				// element is left untouched.
				baseElement = null;
				valueEnumerator = null;
			}
			
			object IEnumerator.Current
			{
				get
				{
					return (float) valueEnumerator.Current;
				}
			}
			
			bool IEnumerator.MoveNext()
			{
				return valueEnumerator.MoveNext();
			}
			
			void IEnumerator.Reset()
			{
				valueEnumerator.Reset();
			}
		}
	}

	/// <summary>
	/// Represents Fluence Map Sequence.
	/// <para>
	/// Base Element: FluenceMapSequence
	/// Base VR: SQ
	/// Description: 
	/// Attribute Name: Fluence Map Sequence.
	/// Tag: (3002,411).
	/// </para>
	/// </summary>
	public sealed class FluenceMapSequenceIOD : SQIOD
	{
		public FluenceMapSequenceIOD()
			: base(VrDictionary.Tags.FluenceMapSequence) {}
		
		public FluenceMapSequenceIOD(Element e)
			: base(e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			// Only a Fluence Map Sequence element is accepted by this wrapper.
			if (e.Tag != VrDictionary.Tags.FluenceMapSequence)
			{
				throw new ApplicationException("Invalid Element for Fluence_Map_Sequence");
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FluenceDataSource
		/// Base VR: CS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Fluence Data Source.
		/// Tag: (3002,412).
		/// </remarks>
		public string FluenceDataSource
		{
			get
			{
				return GetString(VrDictionary.Tags.FluenceDataSource);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.FluenceDataSource, Meltavex.Common.DicomData.VR.CS, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FluenceDataScale
		/// Base VR: DS
		/// VM: 1
		/// Description: 
		/// Attribute Name: Fluence Data Scale.
		/// Tag: (3002,413).
		/// </remarks>
		public DecimalList FluenceDataScale
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.FluenceDataScale))
				{
					e.Add(new Element(VrDictionary.Tags.FluenceDataScale, Meltavex.Common.DicomData.VR.DS));
				}
				return new DecimalList(e.GetSequenceElement(VrDictionary.Tags.FluenceDataScale));
			}
		}
	}

	/// <summary>
	/// Represents Frame Of Reference Module.
	/// <para>
	/// Base Element: FrameOfReferenceUID
	/// Base VR: UI
	/// Description: Uniquely identifies the frame of reference for a Series. 
	/// Further explanation may be found in Section 
	/// Identification of a Frame of Reference PS3.3 A.4.
	/// Attribute Name: Frame of Reference UID.
	/// Tag: (0020,52).
	/// </para>
	/// <para>
	/// Base Element: PositionReferenceIndicator
	/// Base VR: LO
	/// Description: User or equipment generated description that identifies a landmark or other sign used for a patient localizer reference. This attribute value identifies additional positioning in relationship to the patient in the image (e.g., “T1 vertebral body”).
	/// Attribute Name: Position Reference Indicator.
	/// Tag: (0020,1040).
	/// </para>
	/// </summary>
	public sealed class FrameOfReferenceModuleIOD : IODLegacy
	{
		public FrameOfReferenceModuleIOD()
			: base() {}
		
		public FrameOfReferenceModuleIOD(ElementList elist)
			: base(elist) {}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: FrameOfReferenceUID
		/// Base VR: UI
		/// VM: 1
		/// Description: Uniquely identifies the frame of reference for a Series. 
		/// Further explanation may be found in Section 
		/// Identification of a Frame of Reference PS3.3 A.4.
		/// Attribute Name: Frame of Reference UID.
		/// Tag: (0020,52).
		/// </remarks>
		public Uid FrameOfReferenceUID
		{
			get
			{
				return GetUid(VrDictionary.Tags.FrameOfReferenceUid);
			}
			set
			{
				SetUid(VrDictionary.Tags.FrameOfReferenceUid, value);
			}
		}
		
		/// <remarks>
		/// AnnotationFlag: No
		/// Base Element: PositionReferenceIndicator
		/// Base VR: LO
		/// VM: 0-1
		/// Description: User or equipment generated description that identifies a landmark or other sign used for a patient localizer reference. This attribute value identifies additional positioning in relationship to the patient in the image (e.g., “T1 vertebral body”).
		/// Attribute Name: Position Reference Indicator.
		/// Tag: (0020,1040).
		/// </remarks>
		public string PositionReferenceIndicator
		{
			get
			{
				return GetString(VrDictionary.Tags.PositionReferenceIndicator);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.PositionReferenceIndicator, Meltavex.Common.DicomData.VR.LO, value);
			}
		}
	}
}
