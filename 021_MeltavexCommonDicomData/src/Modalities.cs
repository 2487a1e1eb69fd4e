/*
 * Holds a registry of imaging modality codes. The static constructor builds one Modality per code
 * with a readable description and registers each under its Name in a shared dictionary; callers
 * query it with Exists and Get, extend it with Add, or enumerate it through any Modalities
 * instance. Modality is an immutable name/description pair whose Equals, hashing and == / != all
 * compare both fields, while ToString shows only the name. The registry is static, so every caller
 * sees the same set, including entries added at run time.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Meltavex.Common.DicomData
{
	#region class Modalities
	/// <summary>
	/// Instances carry no state of their own; the compiler-supplied public constructor lets the
	/// registry be enumerated, and each enumeration walks the shared static map.
	/// </summary>
	public sealed class Modalities : IEnumerable<Modality>
	{
		#region Static Members

		/// <summary>
		/// Keyed by Modality.Name with the default case-sensitive comparer, so "CT" is found but
		/// "ct" is not.
		/// </summary>
		private static Dictionary<string, Modality> modalityMap = null;
  
		/// <summary>
		/// Being readonly, these references can't be replaced after the static constructor, so code
		/// may compare against them directly.
		/// </summary>
		public static readonly Modality AU;
		public static readonly Modality BDUS;
		public static readonly Modality BI;
		public static readonly Modality BMD;
		public static readonly Modality CD;
		public static readonly Modality CR;
		public static readonly Modality CT;
		public static readonly Modality DD;
		public static readonly Modality DOC;
		public static readonly Modality DX;
		public static readonly Modality DG;
		public static readonly Modality ECG;
		public static readonly Modality EPS;
		public static readonly Modality ES;
		public static readonly Modality GM;
		public static readonly Modality HC;
		public static readonly Modality HD;
		public static readonly Modality IO;
		public static readonly Modality IVUS;
		public static readonly Modality KO;
		public static readonly Modality LS;
		public static readonly Modality MG;
		public static readonly Modality MR;
		public static readonly Modality NM;
		public static readonly Modality OCT;
		public static readonly Modality OP;
		public static readonly Modality OPM;
		public static readonly Modality OPR;
		public static readonly Modality OPT;
		public static readonly Modality OPV;
		public static readonly Modality OT;
		public static readonly Modality PR;
		public static readonly Modality PT;
		public static readonly Modality PX;
		public static readonly Modality REG;
		public static readonly Modality RF;
		public static readonly Modality RG;
		public static readonly Modality RTDOSE;
		public static readonly Modality RTIMAGE;
		public static readonly Modality RTPLAN;
		public static readonly Modality RTRECORD;
		public static readonly Modality RTSTRUCT;
		public static readonly Modality SEG;
		public static readonly Modality SM;
		public static readonly Modality SMR;
		public static readonly Modality SR;
		public static readonly Modality ST;
		public static readonly Modality TG;
		public static readonly Modality US;
		public static readonly Modality XA;
		public static readonly Modality XC;

        /// <summary>
        /// Registered the same way as the group above; codes whose descriptions mark them retired
        /// are still returned by Get like any other.
        /// </summary>
        public static readonly Modality AS;
        public static readonly Modality CF;
        public static readonly Modality CS;
        public static readonly Modality CP;
        public static readonly Modality DF;
        public static readonly Modality DM;
        public static readonly Modality DS;
        public static readonly Modality EC;
        public static readonly Modality FA;
        public static readonly Modality FS;
        public static readonly Modality LP;
        public static readonly Modality MA;
        public static readonly Modality MS;
        public static readonly Modality VF;

		/// <summary>
		/// Runs once, before any static member is used. The instances are built before the map is
		/// filled because each Add reads a field's Name; reversing the order would hit null fields.
		/// </summary>
		static Modalities()
		{
			AU = new Modality("AU", "Audio");
			BDUS = new Modality("BDUS", "Bone Desitometry (ultrasound)");
			BI = new Modality("BI", "Biomagnetic imaging");
			BMD = new Modality("BMD", "Bone Densitometry (X-Ray)");
			CD = new Modality("CD", "Color flow Doppler");
			CR = new Modality("CR", "Computed Radiography");
			CT = new Modality("CT", "Computed Tomography");
			DD = new Modality("DD", "Duplex Doppler");
			DOC = new Modality("DOC", "Document");
			DX = new Modality("DX", "Digital Radiography");
			DG = new Modality("DG", "Diaphanography");
			ECG = new Modality("ECG", "Electrocardiography");
			EPS = new Modality("EPS", "Cardiac Electrophysiology");
			ES = new Modality("ES", "Endoscopy");
			GM = new Modality("GM", "General Microscopy");
			HC = new Modality("HC", "Hard Copy");
			HD = new Modality("HD", "Hemodynamic Waveform");
			IO = new Modality("IO", "Intra-oral Radiography");
			IVUS = new Modality("IVUS", "Intravascular Ultrasound");
			KO = new Modality("KO", "Key Object Selection");
			LS = new Modality("LS", "Laser surface scan");
			MG = new Modality("MG", "Mammography");
			MR = new Modality("MR", "Magnetic Resonance");
			NM = new Modality("NM", "Nuclear Medicine");
			OCT = new Modality("OCT", "Optical Coherence Tomography (non-Ophthalmic)");
			OP = new Modality("OP", "Ophthalmic Photography");
			OPM = new Modality("OPM", "Ophthalmic Mapping");
			OPR = new Modality("OPR", "Ophthalmic Refraction");
			OPT = new Modality("OPT", "Ophthalmic Tomography");
			OPV = new Modality("OPV", "Ophthalmic Visual Field");
			OT = new Modality("OT", "Other");
			PR = new Modality("PR", "Presentation State");
			PT = new Modality("PT", "Positron emission tomography (PET)");
			PX = new Modality("PX", "Panoramic X-Ray");
			REG = new Modality("REG", "Registration");
			RF = new Modality("RF", "Radio Fluoroscopy");
			RG = new Modality("RG", "Radiographic imaging (conventional film/screen)");
			RTDOSE = new Modality("RTDOSE", "Radiotherapy Dose");
			RTIMAGE = new Modality("RTIMAGE", "Radiotherapy Image");
			RTPLAN = new Modality("RTPLAN", "Radiotherapy Plan");
			RTRECORD = new Modality("RTRECORD", "RT Treatment Record");
			RTSTRUCT = new Modality("RTSTRUCT", "Radiotherapy Structure Set");
			SEG = new Modality("SEG", "Segmentation");
			SM = new Modality("SM", "Slide Microscopy");
			SMR = new Modality("SMR", "Stereometric Relationship");
			SR = new Modality("SR", "SR Document");
			ST = new Modality("ST", "Single-photon emission computed tomography (SPECT)");
			TG = new Modality("TG", "Thermography");
			US = new Modality("US", "Ultrasound");
			XA = new Modality("XA", "X-Ray Angiography");
			XC = new Modality("XC", "External-camera Photography");

			AS = new Modality("AS", "Angioscopy");
			CF = new Modality("CF", "Cinefluorography (retired)");
			CS = new Modality("CS", "Cystoscopy");
			CP = new Modality("CP", "Culposcopy");
			DF = new Modality("DF", "Digital fluoroscopy (retired)");
			DM = new Modality("DM", "Digital microscopy");
			DS = new Modality("DS", "Digital Subtraction Angiography (retired)");
			EC = new Modality("EC", "Echocardiography");
			FA = new Modality("FA", "Fluorescein angiography");
			FS = new Modality("FS", "Fundoscopy");
			LP = new Modality("LP", "Laparoscopy");
			MA = new Modality("MA", "Magnetic resonance angiography");
			MS = new Modality("MS", "Magnetic resonance spectroscopy");
			VF = new Modality("VF", "Videofluorography (retired)");
			

			// All 65 fields above are added here, one each. Dictionary.Add throws on a repeated
			// key, so two modalities with the same name would make the type initializer fail and
			// leave the whole class unusable.
			modalityMap = new Dictionary<string, Modality>();

			modalityMap.Add(CR.Name, CR);
			modalityMap.Add(CT.Name, CT);
			modalityMap.Add(MR.Name, MR);
			modalityMap.Add(NM.Name, NM);
			modalityMap.Add(US.Name, US);
			modalityMap.Add(OT.Name, OT);
			modalityMap.Add(BI.Name, BI);
			modalityMap.Add(CD.Name, CD);
			modalityMap.Add(DD.Name, DD);
			modalityMap.Add(DG.Name, DG);
			modalityMap.Add(ES.Name, ES);
			modalityMap.Add(LS.Name, LS);
			modalityMap.Add(PT.Name, PT);
			modalityMap.Add(RG.Name, RG);
			modalityMap.Add(ST.Name, ST);
			modalityMap.Add(TG.Name, TG);
			modalityMap.Add(XA.Name, XA);
			modalityMap.Add(RF.Name, RF);
			modalityMap.Add(RTIMAGE.Name, RTIMAGE);
			modalityMap.Add(RTDOSE.Name, RTDOSE);
			modalityMap.Add(RTSTRUCT.Name, RTSTRUCT);
			modalityMap.Add(RTPLAN.Name, RTPLAN);
			modalityMap.Add(RTRECORD.Name, RTRECORD);
			modalityMap.Add(HC.Name, HC);
			modalityMap.Add(DX.Name, DX);
			modalityMap.Add(MG.Name, MG);
			modalityMap.Add(IO.Name, IO);
			modalityMap.Add(PX.Name, PX);
			modalityMap.Add(GM.Name, GM);
			modalityMap.Add(SM.Name, SM);
			modalityMap.Add(XC.Name, XC);
			modalityMap.Add(PR.Name, PR);
			modalityMap.Add(AU.Name, AU);
			modalityMap.Add(ECG.Name, ECG);
			modalityMap.Add(EPS.Name, EPS);
			modalityMap.Add(HD.Name, HD);
			modalityMap.Add(SR.Name, SR);
			modalityMap.Add(IVUS.Name, IVUS);
			modalityMap.Add(OP.Name, OP);
			modalityMap.Add(SMR.Name, SMR);
			modalityMap.Add(OCT.Name, OCT);
			modalityMap.Add(OPR.Name, OPR);
			modalityMap.Add(OPV.Name, OPV);
			modalityMap.Add(OPM.Name, OPM);
			modalityMap.Add(KO.Name, KO);
			modalityMap.Add(SEG.Name, SEG);
			modalityMap.Add(REG.Name, REG);
			modalityMap.Add(OPT.Name, OPT);
			modalityMap.Add(BDUS.Name, BDUS);
			modalityMap.Add(BMD.Name, BMD);
			modalityMap.Add(DOC.Name, DOC);
			modalityMap.Add(DS.Name, DS);
			modalityMap.Add(CF.Name, CF);
			modalityMap.Add(DF.Name, DF);
			modalityMap.Add(VF.Name, VF);
			modalityMap.Add(AS.Name, AS);
			modalityMap.Add(CS.Name, CS);
			modalityMap.Add(EC.Name, EC);
			modalityMap.Add(LP.Name, LP);
			modalityMap.Add(FA.Name, FA);
			modalityMap.Add(CP.Name, CP);
			modalityMap.Add(DM.Name, DM);
			modalityMap.Add(FS.Name, FS);
			modalityMap.Add(MA.Name, MA);
			modalityMap.Add(MS.Name, MS);
		}

		#endregion

		#region Modality Management Methods

		/// <summary>
		/// Changes the registry for every caller; an existing name, even a predefined one such as
		/// "CT", makes Dictionary.Add throw ArgumentException rather than replace the entry, and a
		/// null Name throws ArgumentNullException.
		/// </summary>
		public static void Add(Modality modality)
		{
			modalityMap.Add(modality.Name, modality);
		}

		#endregion

		#region Accessor Methods

		/// <summary>
		/// Exact, case-sensitive match; a null name makes ContainsKey throw ArgumentNullException
		/// rather than return false.
		/// </summary>
		public static bool Exists(string name)
		{
			return modalityMap.ContainsKey(name);
		}

		/// <summary>
		/// Returns null for unknown names instead of throwing, so callers must test the result.
		/// </summary>
		public static Modality Get(string name)
		{
			return Exists(name) ? modalityMap[name] : null;
		}

		#endregion

		#region IEnumerable Interface Members

		/// <summary>
		/// The values enumerator of Dictionary is a struct that already implements
		/// IEnumerator&lt;Modality&gt;, so the cast only boxes it; order follows the dictionary,
		/// not declaration order.
		/// </summary>
		IEnumerator<Modality> IEnumerable<Modality>.GetEnumerator()
		{
			return (IEnumerator<Modality>)modalityMap.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return modalityMap.Values.GetEnumerator();
		}

		#endregion
	}
	#endregion

	#region class Modality
	public sealed class Modality
	{
		#region Constructors

		/// <summary>
		/// Leaves Description empty, so the result never equals a registered modality of the same
		/// name: new Modality("CT") != Modalities.CT because "" differs from "Computed Tomography".
		/// </summary>
		public Modality(string name)
			: this(name, string.Empty)
		{
		}

		public Modality(string name, string description)
		{
			Name = name;
			Description = description;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Both properties have private setters, so a Modality can't change after construction and
		/// its hash code stays stable while it is held in a dictionary or set.
		/// </summary>
		public string Description { get; private set; }

		public string Name { get; private set; }

		#endregion

		#region Equality Members

		/// <summary>
		/// Any object that is null or not a Modality becomes null through the as-cast and so
		/// compares unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			return Equals(obj as Modality);
		}

		public bool Equals(Modality obj)
		{
			bool areEqual = false;

			if (obj != null)
			{
				// Reference identity short-circuits; otherwise string.Compare with ignoreCase
				// false makes both fields compare case-sensitively and culture-aware, so "CT" and
				// "ct" with the same description differ.
				areEqual = ((object)this == (object)obj) || (string.Compare(Name, obj.Name, false) == 0 && string.Compare(Description, obj.Description, false) == 0);
			}

			return areEqual;
		}

		/// <summary>
		/// Combines both fields that Equals compares, so two modalities built from the same two
		/// strings hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Description.GetHashCode() ^ this.Name.GetHashCode();
		}

		#endregion

		#region Conversion Methods

		/// <summary>
		/// Only the code is shown, so modalities differing just in description print the same text.
		/// </summary>
		public override string ToString()
		{
			return this.Name;
		}

		#endregion

		#region Operator Overloads

		/// <summary>
		/// Operands are cast to object for the null tests so they use reference comparison instead
		/// of calling this operator recursively; two nulls are equal, a null and a non-null are
		/// not.
		/// </summary>
		public static bool operator ==(Modality lhs, Modality rhs)
		{
			bool areEqual = false;

			if ((object)lhs == null)
			{
				areEqual = (object)rhs == null;
			}
			else
			{
				areEqual = lhs.Equals(rhs);
			}

			return areEqual;
		}

		/// <summary>
		/// Mirrors == case for case, including the null cases, so a != b is always the opposite of
		/// a == b.
		/// </summary>
		public static bool operator !=(Modality lhs, Modality rhs)
		{
			bool notEqual = false;

			if ((object)lhs == null)
			{
				notEqual = (object)rhs != null;
			}
			else
			{
				notEqual = !lhs.Equals(rhs);
			}

			return notEqual;
		}

		#endregion
	}
	#endregion
}
