/*
 * Exposes the PET Isotope module's attributes as typed properties over the inherited element list.
 * Scalar values (decimal amounts, LO strings, times and date-times) go straight through the base
 * Get/Set helpers. Code-sequence properties add an empty SQ element when the tag is missing and
 * then wrap it, so reading them can add elements to elist. The two information-sequence properties
 * call the base GetReferencedInstanceIOD helper instead.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod 
{
	/// <summary>
	/// Stateless view over elist; every property reads or writes the shared list directly.
	/// </summary>
	public sealed class PETIsotopeModuleIOD : IODLegacy
	{
		#region constructors
		public PETIsotopeModuleIOD()
		{
		}

		public PETIsotopeModuleIOD ( ElementList elist )
			:base (elist)
		{
		}
		#endregion

		#region Isotope Module Attributes
		public ReferencedInstanceIOD RadioPharmaceuticalInformationSequence
		{
			// Delegates to the base helper, which supplies the ReferencedInstanceIOD for this
			// sequence tag.
			get { return GetReferencedInstanceIOD ( VrDictionary.Tags.RadiopharmaceuticalInformationSequence ); }
		}

		

		public CodeSequenceMacroIOD RadioNuclideCodeSequence
		{
			get 
			{ 
				// Reading this property adds an empty SQ element if none exists, so the returned
				// wrapper always has an element to read from and add items to.
				if ( !elist.Exists ( VrDictionary.Tags.RadionuclideCodeSequence ))
				{
					// force the public tags into the element list so the encapsulation
					// can be maintained
					elist.Add (new Element ( VrDictionary.Tags.RadionuclideCodeSequence, VR.SQ )); 
				}

				return new CodeSequenceMacroIOD ( elist.Get ( VrDictionary.Tags.RadionuclideCodeSequence ) );
			}
		}


		public string RadioPharmaceuticalRoute
		{
			get { return GetString ( VrDictionary.Tags.RadiopharmaceuticalRoute ); }
			set 
			{
				// Null throws ArgumentNullException. Otherwise the route is stored with VR LO.
				if ( value == null ) throw new ArgumentNullException ( "value" );
				SetString ( VrDictionary.Tags.RadiopharmaceuticalRoute, VR.LO, value ); 
			}
		}

		public CodeSequenceMacroIOD AdministrationRouteCodeSequence
		{
			get 
			{ 
				// Same create-if-missing pattern as the radionuclide code sequence, for the
				// administration route tag.
				if ( !elist.Exists ( VrDictionary.Tags.AdministrationRouteCodeSequence ))
				{
					// force the public tags into the element list so the encapsulation
					// can be maintained
					elist.Add (new Element ( VrDictionary.Tags.AdministrationRouteCodeSequence, VR.SQ )); 
				}

				return new CodeSequenceMacroIOD ( elist.Get ( VrDictionary.Tags.AdministrationRouteCodeSequence ) ); 
			}
		}

		public decimal RadioPharmaceuticalVolume
		{
			get { return GetDecimal ( VrDictionary.Tags.RadiopharmaceuticalVolume ); }
			set { SetDecimal ( VrDictionary.Tags.RadiopharmaceuticalVolume, value ); }
		}

		public DateTime RadioPharmaceuticalStartTime
		{
			// Start and stop here are time-only values read through GetTime. The full date-time
			// forms are separate tags, handled further down.
			get { return GetTime(VrDictionary.Tags.RadiopharmaceuticalStartTime );  }
			set { SetTime(VrDictionary.Tags.RadiopharmaceuticalStartTime, value); }
		}

		public DateTime RadioPharmaceuticalStopTime
		{
			get { return GetTime(VrDictionary.Tags.RadiopharmaceuticalStopTime );  }
			set { SetTime(VrDictionary.Tags.RadiopharmaceuticalStopTime, value); }
		}

		public decimal RadioNuclideTotalDose
		{
			// Dose, half-life, positron fraction and specific activity are decimal values stored
			// without range checks. Negative or zero values are written as given.
			get { return GetDecimal ( VrDictionary.Tags.RadionuclideTotalDose ); }
			set { SetDecimal ( VrDictionary.Tags.RadionuclideTotalDose, value ); }
		}

		public decimal RadioNuclideHalfLife
		{
			get { return GetDecimal ( VrDictionary.Tags.RadionuclideHalfLife ); }
			set { SetDecimal ( VrDictionary.Tags.RadionuclideHalfLife, value ); }
		}

		public decimal RadioNuclidePositronFraction
		{
			get { return GetDecimal ( VrDictionary.Tags.RadionuclidePositronFraction ); }
			set { SetDecimal ( VrDictionary.Tags.RadionuclidePositronFraction, value ); }
		}

		public decimal RadioPharmaceuticalSpecificActivity
		{
			get { return GetDecimal ( VrDictionary.Tags.RadiopharmaceuticalSpecificActivity ); }
			set { SetDecimal ( VrDictionary.Tags.RadiopharmaceuticalSpecificActivity, value ); }
		}

		public string RadioPharmaceutical
		{
			get { return GetString ( VrDictionary.Tags.RadioPharmaceutical ); }
			set 
			{
				// Null is refused; any other string, including an empty one, is stored as LO.
				if ( value == null ) throw new ArgumentNullException ( "value" );
				SetString ( VrDictionary.Tags.RadioPharmaceutical, VR.LO, value ); 
			}
		}

		public CodeSequenceMacroIOD RadioPharmaceuticalCodeSequence
		{
			get 
			{ 
				// Adds an empty SQ element when the radiopharmaceutical code sequence is missing,
				// before wrapping it.
				if ( !elist.Exists ( VrDictionary.Tags.RadiopharmaceuticalCodeSequence ))
				{
					// force the public tags into the element list so the encapsulation
					// can be maintained
					elist.Add (new Element ( VrDictionary.Tags.RadiopharmaceuticalCodeSequence, VR.SQ )); 
				}

				return new CodeSequenceMacroIOD ( elist.Get ( VrDictionary.Tags.RadiopharmaceuticalCodeSequence ) ); 
			}
		}

		public ReferencedInstanceIOD InterventionDrugInformationSequence
		{
			// Uses the base helper for the intervention drug sequence, as
			// RadioPharmaceuticalInformationSequence does.
			get { return GetReferencedInstanceIOD ( VrDictionary.Tags.InterventionDrugInformationSequence ); }
		}
		
		public string InterventionDrugName
		{
			get { return GetString ( VrDictionary.Tags.InterventionDrugName ); }
			set 
			{
				if ( value == null ) throw new ArgumentNullException ( "value" );
				SetString ( VrDictionary.Tags.InterventionDrugName, VR.LO, value ); 
			}
		}

		public CodeSequenceMacroIOD InterventionDrugCodeSequence
		{
			get
			{
				// force the public tags into the element list so the encapsulation
				// can be maintained
				if ( !elist.Exists ( VrDictionary.Tags.InterventionDrugCodeSequence ))
				{
					// Runs only when the tag is absent, so an existing sequence and its items are
					// kept.
					elist.Add (new Element ( VrDictionary.Tags.InterventionDrugCodeSequence, VR.SQ )); 
				}

				return new CodeSequenceMacroIOD ( elist.Get ( VrDictionary.Tags.InterventionDrugCodeSequence ) ); 
			}
		}

		public DateTime InterventionDrugStartTime
		{
			get { return GetTime ( VrDictionary.Tags.InterventionDrugStartTime );  }
			set { SetTime ( VrDictionary.Tags.InterventionDrugStartTime, value ); }
		}

		public DateTime InterventionDrugStopTime
		{
			get { return GetTime ( VrDictionary.Tags.InterventionDrugStopTime ); }
			set { SetTime ( VrDictionary.Tags.InterventionDrugStopTime, value ); }
		}

		public decimal InterventionDrugDose
		{
			get { return GetDecimal ( VrDictionary.Tags.InterventionDrugDose ); }
			set { SetDecimal ( VrDictionary.Tags.InterventionDrugDose, value ); }
		}

		public DateTime RadiopharmaceuticalStartDatetime
		{
			// Date-time counterparts of the start and stop times above, stored under their own
			// tags through the DateTime helpers.
			get { return GetDateTime ( VrDictionary.Tags.RadiopharmaceuticalStartDatetime ); }
			set { SetDateTime ( VrDictionary.Tags.RadiopharmaceuticalStartDatetime, value ); }
		}

		public DateTime RadiopharmaceuticalStopDatetime
		{
			get { return GetDateTime ( VrDictionary.Tags.RadiopharmaceuticalStopDatetime ); }
			set { SetDateTime ( VrDictionary.Tags.RadiopharmaceuticalStopDatetime, value ); }
		}
		#endregion
	}
}
