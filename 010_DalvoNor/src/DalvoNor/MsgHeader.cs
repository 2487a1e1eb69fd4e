/*
 * Holds patient and study identity for a message and converts it to and from a single Header XML
 * element. ToXML encodes the string fields with FIHtmlUtil and writes each date through
 * DateTimeUtil, or the literal "null" when the date is unset. ParseXML reverses this, decoding the
 * strings and mapping "null" back to an unset date. Gender is written as its enum name and read
 * back by GetGenderType, so the pair round-trips. ToString gives a multi-line summary that uses
 * the same date rules.
 */
using System;
using System.Xml;
using System.IO;

namespace DalvoNor
{
	/// <summary>
	/// Written as the enum name and read back by first letter only, so any text not starting with m
	/// or f becomes Other.
	/// </summary>
	public enum GenderTypes {Male, Female, Other};

	/// <summary>
	/// The MsgHeader contains the data associated with the patient and
	/// the current study.
	/// </summary>
	public class MsgHeader 
	{

		// Patient Identification
        private string patientID;
        private string lastName;
        private string firstName;
        private string studyID;
        private DateTime studyDateTime;
		private string modality;
        private DateTime patientDOB;
        private GenderTypes gender;

        /// <summary>
        /// Strings start null and both dates start at DateTime.MinValue, which ToXML and ToString
        /// treat as unset and print as "null"; gender defaults to Other.
        /// </summary>
        public MsgHeader()
        {
            patientID = null;
            lastName = null;
            firstName = null;
            studyID = null;
            modality = null;
            studyDateTime = new DateTime();
            patientDOB = new DateTime();
            gender = GenderTypes.Other;
        }

		public MsgHeader(string inPatientID, string inLastName, 
			string inFirstName, DateTime inPatientDOB, string inStudyID,
			DateTime inStudyDateTime, string inModality, GenderTypes inGender)
        {
            patientID = inPatientID;
            lastName = inLastName;
            firstName = inFirstName;
            patientDOB = inPatientDOB;
            studyID = inStudyID;
            studyDateTime = inStudyDateTime;
			modality = inModality;
			gender = inGender;
        }

        public string PatientID
        {
			get {return patientID;}
            set {patientID = value;}
        
         }

        public string LastName
        {
			get {return lastName;}
            set {lastName = value;}
        }

        public string FirstName
        {
			get {return firstName;}
            set {firstName = value;}
        }
        public DateTime PatientDOB
        {
			get {return patientDOB;}
            set {patientDOB = value;}
        }

        public string StudyID
        {
			get {return studyID;}
            set {studyID = value;}
        }
        public DateTime StudyDateTime
        {
			get {return studyDateTime;}
            set {studyDateTime = value;}
        }

		public string Modality
        {
			get {return modality;}
            set {modality = value;}
        }

        public GenderTypes Gender
        {
			get {return gender;}
            set {gender = value;}
        }

        /// <summary>
        /// Attribute order is fixed; with default fields the output holds patientDOB="null",
        /// gender="Other" and studyDateTime="null". Only the study date passes true to
        /// DateTimeUtil, and the birth date passes false.
        /// </summary>
        public string ToXML()
        {
			string xmlStudyDate = "null";
			if (studyDateTime != DateTime.MinValue)
				xmlStudyDate = DateTimeUtil.GetDateTimeString(studyDateTime, true);
			
			
			string xmlPatientDOB = "null";
			if (patientDOB != DateTime.MinValue)
				xmlPatientDOB = DateTimeUtil.GetDateTimeString(patientDOB, false);

			string xmlMessage = "<Header patientID=\""+FIHtmlUtil.HtmlEncode(patientID)
				+ "\" lastname=\""+FIHtmlUtil.HtmlEncode(lastName)+"\" firstname=\""
				+ FIHtmlUtil.HtmlEncode(firstName) + "\" patientDOB=\""+xmlPatientDOB
                + "\" gender=\"" + Enum.GetName(typeof(GenderTypes), gender)
                + "\" studyID=\"" + FIHtmlUtil.HtmlEncode(studyID) 
                + "\" studyDateTime=\"" + xmlStudyDate
                + "\" modality=\"" + FIHtmlUtil.HtmlEncode(modality)
                +"\"/>";
			
			return xmlMessage;
        }
		/// <summary>
		/// Reads attributes from every Header element, ignoring other elements and unknown
		/// attributes; a field whose attribute is absent keeps its current value. An XmlException
		/// ends parsing silently and keeps whatever was set before the error.
		/// </summary>
		public void ParseXML(string xmlStr)
		{
			string [] formats = {"d", "G"};

			try 
			{
				XmlTextReader tr = new XmlTextReader(new StringReader(xmlStr));
				// With no resolver, the reader does not fetch external resources named in the
				// input.
				tr.XmlResolver = null;
                
				while (tr.Read())
				{
					if (tr.NodeType == XmlNodeType.Element)
					{
						if (tr.Name == "Header") 
						{
							while (tr.MoveToNextAttribute())
							{
								if (tr.Name == "patientID") 
								{
									PatientID = FIHtmlUtil.HtmlDecode(tr.Value);
								} 
								else if (tr.Name == "lastname") 
								{
									LastName = FIHtmlUtil.HtmlDecode(tr.Value);
								} 
								else if (tr.Name == "firstname") 
								{
									FirstName = FIHtmlUtil.HtmlDecode(tr.Value);
								} 
								else if (tr.Name == "patientDOB") 
								{
									// The literal "null" sets DateTime.MinValue, which is what new
									// DateTime() yields, so ToXML writes "null" again and the date
									// round-trips.
									if (tr.Value == "null")
									{
										PatientDOB = new DateTime();
									}	
									else
									{
										PatientDOB = DateTimeUtil.ParseDateTimeString(tr.Value);
									}
								} 
								else if (tr.Name == "gender") 
								{
									Gender = GetGenderType(tr.Value);
								} 
								else if (tr.Name == "studyID") 
								{
									StudyID = FIHtmlUtil.HtmlDecode(tr.Value);
								}
								else if (tr.Name == "studyDateTime") 
								{
									if (tr.Value == "null")
									{
										StudyDateTime = new DateTime();
									}	
									else
									{
										StudyDateTime = DateTimeUtil.ParseDateTimeString(tr.Value);
									}
								}
                                else if (tr.Name == "modality") 
								{
									Modality = FIHtmlUtil.HtmlDecode(tr.Value);
								}
							}
						}
					}
				}
			} 
			catch (XmlException) 
			{
			}
		}

        /// <summary>
        /// Lower-cases the text and checks its first letter: "Male" and "m" give Male, "FEMALE"
        /// gives Female, and "", "Other" or "unknown" give Other. A null argument throws at
        /// ToLower.
        /// </summary>
        public static GenderTypes GetGenderType(string type)
        {
            type = type.ToLower();
            if (type.StartsWith("m"))
                return GenderTypes.Male;
            else if (type.StartsWith("f"))
                return GenderTypes.Female;
            else 
                return GenderTypes.Other;
        }

		/// <summary>
		/// Applies the same "null" rule for unset dates as ToXML, but prints names and IDs without
		/// encoding.
		/// </summary>
		public override String ToString()
		{
			string xmlPatientDOB = "null";
			if (patientDOB != DateTime.MinValue)
				xmlPatientDOB = DateTimeUtil.GetDateTimeString(patientDOB, false);

			string xmlStudyDate = "null";
			if (studyDateTime != DateTime.MinValue)
				xmlStudyDate = DateTimeUtil.GetDateTimeString(studyDateTime, true);

			string allThis = "PatientId = "+PatientID
				+ Environment.NewLine + "Patient Name: "+LastName+", "+FirstName
				+ Environment.NewLine + "Patient DOB: "+xmlPatientDOB
				+ Environment.NewLine + "Patient Gender: "+Enum.GetName(typeof(GenderTypes), gender)  
				+ Environment.NewLine + "Study ID: "+StudyID
				+ Environment.NewLine + "Study Date/Time: "+ xmlStudyDate 
				+ Environment.NewLine + "Modality: "+ Modality;
			
			return allThis;
		}

	}
}
