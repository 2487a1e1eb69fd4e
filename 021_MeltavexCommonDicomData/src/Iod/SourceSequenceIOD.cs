/*
 * Maps each field of a source sequence item to a typed property, reading and writing one tag per
 * property through the inherited string, decimal, date and time helpers. Text setters reject null
 * before writing with the value representation named in each setter, while decimal and date
 * properties pass their value straight through. The element constructor accepts only a non-null
 * element tagged as the source sequence. The combined date-time property shares its two tags with
 * the separate reference date and time properties, so writing either side changes what the other
 * reads.
 */
using System;

namespace Meltavex.Common.DicomData.Iod {
	public sealed class SourceSequenceIOD : SQIOD {
		//----Constructor 
		public SourceSequenceIOD () : base(VrDictionary.Tags.SourceSequence){}		
		//----
		public SourceSequenceIOD(Element e ) : base (e) {
			if( e == null ) {
				throw new System.ArgumentNullException("e");
			}
			if(e.Tag != VrDictionary.Tags.SourceSequence) {
				throw new System.ApplicationException("Invalid Element for Source_Sequence");
			}		
		}
		//-- Source_Number
		public string SourceNumber{
			get{
				return GetString(VrDictionary.Tags.SourceNumber);
			}
			set{
				if(value == null){
					throw new System.ArgumentNullException("Invalid argument!");
				}
				// The number is kept as a string and written with the IS representation; this
				// setter does no numeric parsing of its own.
				SetString( VrDictionary.Tags.SourceNumber,VR.IS,value );
			}
		}
		//-- Source_Type
		public string SourceType{
			get {
				return GetString(VrDictionary.Tags.SourceType);	
			}
			set {
				if(value==null){
					throw new System.ArgumentNullException("Invalid argument!");
				}
				SetString (VrDictionary.Tags.SourceType,VR.CS,value );
			}
		}
		//-- Source_Manufacturer
		public string SourceManufacturer{
			get{
				return GetString(VrDictionary.Tags.SourceManufacturer);	
			}
			set{
				if(value==null){
					throw new System.ArgumentNullException("Invalid argument!");
				}
				SetString (VrDictionary.Tags.SourceManufacturer,VR.LO,value );
			}
			
		}
		//-- Active_Source_Diameter
		public decimal ActiveSourceDiameter{
			get{
				// Decimal properties have no null check because decimal is a value type; they read
				// and write through the decimal helpers.
				return GetDecimal(VrDictionary.Tags.ActiveSourceDiameter);			
			}
			set{
				SetDecimal(VrDictionary.Tags.ActiveSourceDiameter,value);	
			}
		}
		//-- Active_Source_Length
		public decimal ActiveSourceLength{
			get{
				return GetDecimal(VrDictionary.Tags.ActiveSourceLength);						
			}
			set{
				SetDecimal(VrDictionary.Tags.ActiveSourceLength,value);										
			}
		}
		//-- Material_ID
		public string MaterialId
		{
			get{
				return GetString(VrDictionary.Tags.MaterialId);
			}
			set {
				if(value==null){
					throw new System.ArgumentNullException("value");	
				}
				SetString(VrDictionary.Tags.MaterialId,VR.SH,value);
			}
		}
		//-- Source_Encapsulation_Nominal_Thickness
		public decimal SourceEncapsulationNominalThickness
		{
			get {
				return GetDecimal(VrDictionary.Tags.SourceEncapsulationNominalThickness);
			}
			set {
				SetDecimal(VrDictionary.Tags.SourceEncapsulationNominalThickness,value);
			}
		}
		//-- Source_Encapsulation_Nominal_Transmission
		public decimal SourceEncapsulationNominalTransmission{
			get{
				return GetDecimal(VrDictionary.Tags.SourceEncapsulationNominalTransmission);
			}
			set{
				SetDecimal(VrDictionary.Tags.SourceEncapsulationNominalTransmission,value);
			}
		}
		//-- Source_Isotope_Name
		public string SourceIsotopeName{
			get{
				return GetString(VrDictionary.Tags.SourceIsotopeName);
			}
			set{
				if(value==null){
					throw new System.ArgumentNullException("Invalid argument!");	
				}
				SetString(VrDictionary.Tags.SourceIsotopeName,VR.LO,value);
			}
		}
		//-- Source_Isotope_Half_Life
		public decimal SourceIsotopeHalfLife{
			get{
			    return GetDecimal(VrDictionary.Tags.SourceIsotopeHalfLife);	
			}
			set{
				SetDecimal(VrDictionary.Tags.SourceIsotopeHalfLife,value);
			}
		}
		//-- Source_Strength_Units
		public string SourceStrengthUnits{
			get{
				return GetString(VrDictionary.Tags.SourceStrengthUnits);
			}
			set {
				if(value==null){
					throw new System.ArgumentNullException("Invalid argument!");
				}
				SetString(VrDictionary.Tags.SourceStrengthUnits,VR.CS,value);	
			}
			
		}
		//-- Reference_Air_Kerma_Rate
		public decimal ReferenceAirKermaRate{
			get{
				return GetDecimal(VrDictionary.Tags.ReferenceAirKermaRate);
			}
			set{
				SetDecimal(VrDictionary.Tags.ReferenceAirKermaRate,value	);
			}
		}
		//-- Source_Strength		
	public string SourceStrength{
			get{
				return GetString(VrDictionary.Tags.SourceStrength);
			}
			set{
				if(value==null){
					throw new System.ArgumentNullException("value");	
				}
				// As with the source number, the numeric strength is passed through as text under
				// the DS representation, unparsed here.
				SetString(VrDictionary.Tags.SourceStrength,VR.DS,value);
			}
		}
		//-- Source_Strength_Reference_Date
		public DateTime SourceStrengthReferenceDate{
			get{
				return GetDate(VrDictionary.Tags.SourceStrengthReferenceDate);
			}
			set{
				SetDate(VrDictionary.Tags.SourceStrengthReferenceDate,value);	
			}
		}
		//-- Source_Strength_Reference_Time
		public DateTime SourceStrengthReferenceTime{
			get{
				return GetTime(VrDictionary.Tags.SourceStrengthReferenceTime);
			}
			set{
				SetTime(VrDictionary.Tags.SourceStrengthReferenceTime,value);
			}
		}
		//Source_Strength_Rate_Reference_Date_and_Time
		public DateTime SourceStrengthRateReferenceDateTime{
			get{
				// Builds one value from the separately stored reference date and reference time
				// tags.
				return GetCombinedDateTime(VrDictionary.Tags.SourceStrengthReferenceDate,VrDictionary.Tags.SourceStrengthReferenceTime);
			}
			set{
				// Passes the same DateTime to both the date and the time setter, each writing its
				// own tag, so setting this property also changes SourceStrengthReferenceDate and
				// SourceStrengthReferenceTime.
				SetDate(VrDictionary.Tags.SourceStrengthReferenceDate,value);
				SetTime(VrDictionary.Tags.SourceStrengthReferenceTime,value);
			}
		}			
	}
}
