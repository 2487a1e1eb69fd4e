/*
 * Exposes the attributes of one patient setup item held in a sequence element, with typed
 * properties that read and write tags through the base class helpers. String setters reject null
 * with ArgumentNullException and pass the VR to store with, such as IS, LO, CS and ST. Every
 * property returning a wrapper or a DecimalList is create-on-read: if the tag is absent it adds an
 * empty element with a fixed VR, then wraps what GetSequenceElement returns for that tag. A caller
 * therefore changes the data just by reading such a property, and repeated reads return new
 * wrappers rather than one cached instance.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Bound to the PatientSetupSequence tag: the parameterless constructor passes that tag to the
	/// base, and the element constructor refuses any other.
	/// </summary>
	public sealed class PatientSetupSequenceIOD : SQIOD
	{
		public PatientSetupSequenceIOD()
			: base(VrDictionary.Tags.PatientSetupSequence)
		{

		}

		/// <summary>
		/// Throws ArgumentNullException for null and ApplicationException when the element's tag
		/// differs from PatientSetupSequence; both checks run after the base constructor has
		/// already been given e.
		/// </summary>
		public PatientSetupSequenceIOD(Element e)
			: base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.PatientSetupSequence)
				throw new ApplicationException("Invalid Element for Patient_Setup_Sequence");

		}		

		/// <summary>
		/// Kept as a string and written with VR IS; no numeric parse or range check is made here.
		/// </summary>
		public string ReferencedPatientSetupNumber
		{
			get
			{
				return GetString(VrDictionary.Tags.ReferencedPatientSetupNumber);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");


				SetString(VrDictionary.Tags.ReferencedPatientSetupNumber, VR.IS, value);
			}
		}

		public string PatientSetupLabel
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientSetupLabel);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientSetupLabel, VR.LO, value);
			}
		}

		public PatientPositionIOD PatientPosition
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.PatientPosition))
				{
					e.Add(new Element(VrDictionary.Tags.PatientPosition, VR.CS));
				}
				return new PatientPositionIOD((e.GetSequenceElement(VrDictionary.Tags.PatientPosition)));
			}
		}

		public PatientPositionIOD PatientAdditionalPosition
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.PatientAdditionalPosition))
				{
					e.Add(new Element(VrDictionary.Tags.PatientAdditionalPosition, VR.LO));
				}
				return new PatientPositionIOD((e.GetSequenceElement(VrDictionary.Tags.PatientAdditionalPosition)));
			}
		}

		/// <summary>
		/// Like the other sequence getters, checks Exists before Add, so this property adds at most
		/// one element for its tag however often it is read.
		/// </summary>
		public ReferencedSetupImageSequenceIOD ReferencedSetupImageSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.ReferencedSetupImageSequence))
				{
					e.Add(new Element(VrDictionary.Tags.ReferencedSetupImageSequence, VR.SQ));
				}
				return new ReferencedSetupImageSequenceIOD((e.GetSequenceElement(VrDictionary.Tags.ReferencedSetupImageSequence)));
			}
		}

		public FixationDeviceSequenceIOD FixationDeviceSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.FixationDeviceSequence))
				{
					e.Add(new Element(VrDictionary.Tags.FixationDeviceSequence, VR.SQ));
				}
				return new FixationDeviceSequenceIOD((e.GetSequenceElement(VrDictionary.Tags.FixationDeviceSequence)));
			}
		}

		public ShieldingDeviceSequenceIOD ShieldingDeviceSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.ShieldingDeviceSequence))
				{
					e.Add(new Element(VrDictionary.Tags.ShieldingDeviceSequence, VR.SQ));
				}
				return new ShieldingDeviceSequenceIOD((e.GetSequenceElement(VrDictionary.Tags.ShieldingDeviceSequence)));
			}
		}

		public string SetupTechnique
		{
			get
			{
				return GetString(VrDictionary.Tags.SetupTechnique);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.SetupTechnique, VR.CS, value);
			}
		}

		public string SetupTechniqueDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.SetupTechniqueDescription);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.SetupTechniqueDescription, VR.ST, value);
			}
		}

		public SetupDeviceSequenceIOD SetupDeviceSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.SetupDeviceSequence))
				{
					e.Add(new Element(VrDictionary.Tags.SetupDeviceSequence, VR.SQ));
				}
				return new SetupDeviceSequenceIOD((e.GetSequenceElement(VrDictionary.Tags.SetupDeviceSequence)));
			}
		}

		/// <summary>
		/// The three table-top displacement properties share one pattern with VR DS, each yielding
		/// a DecimalList over its own tag, so the vertical, longitudinal and lateral values are
		/// stored separately.
		/// </summary>
		public DecimalList TableTopVerticalSetupDisplacement
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.TableTopVerticalSetupDisplacement))
				{
					e.Add(new Element(VrDictionary.Tags.TableTopVerticalSetupDisplacement, VR.DS));
				}
				return new DecimalList((e.GetSequenceElement(VrDictionary.Tags.TableTopVerticalSetupDisplacement)));
			}
		}

		public DecimalList TableTopLongitudinalSetupDisplacement
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.TableTopLongitudinalSetupDisplacement))
				{
					e.Add(new Element(VrDictionary.Tags.TableTopLongitudinalSetupDisplacement, VR.DS));
				}
				return new DecimalList((e.GetSequenceElement(VrDictionary.Tags.TableTopLongitudinalSetupDisplacement)));
			}
		}

		public DecimalList TableTopLateralSetupDisplacement
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.TableTopLateralSetupDisplacement))
				{
					e.Add(new Element(VrDictionary.Tags.TableTopLateralSetupDisplacement, VR.DS));
				}
				return new DecimalList((e.GetSequenceElement(VrDictionary.Tags.TableTopLateralSetupDisplacement)));
			}
		}

		/// <summary>
		/// Last of the create-on-read accessors; once every such property has been read, the item
		/// holds an element for each of their tags, empty if nothing was set.
		/// </summary>
		public MotionSynchronizationSequenceIOD MotionSynchronizationSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.MotionSynchronizationSequence))
				{
					e.Add(new Element(VrDictionary.Tags.MotionSynchronizationSequence, VR.SQ));
				}
				return new MotionSynchronizationSequenceIOD((e.GetSequenceElement(VrDictionary.Tags.MotionSynchronizationSequence)));
			}
		}
	}
}
