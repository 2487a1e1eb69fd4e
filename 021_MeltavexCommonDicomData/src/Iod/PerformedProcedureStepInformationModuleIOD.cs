/*
 * Wraps an element list with the attributes describing a performed procedure step: where it ran,
 * its ID, status, descriptions, start and end timing, and two code sequences. Dates and times are
 * kept under separate tags; the DateTime-named properties read both through GetCombinedDateTime
 * and write one DateTime to each through SetDate and SetTime. String setters reject null and name
 * the VR; the sequence getters add an empty SQ element when the tag is missing and wrap it in a
 * new ProcedureCodeSequenceIOD.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class PerformedProcedureStepInformationModuleIOD : IODLegacy
	{
		public PerformedProcedureStepInformationModuleIOD()
		{

		}

		public PerformedProcedureStepInformationModuleIOD(ElementList elist)
			: base(elist)
		{

		}

		/// <summary>
		/// Written with VR AE; no length or character check is made before SetString.
		/// </summary>
		public string PerformedStationAETitle
		{
			get
			{
				return GetString(VrDictionary.Tags.PerformedStationAETitle);
			}

			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PerformedStationAETitle, VR.AE, value);
			}
		}

		public string PerformedStationName
		{
			get
			{
				return GetString(VrDictionary.Tags.PerformedStationName);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PerformedStationName, VR.SH, value);
			}
		}

		public string PerformedLocation
		{
			get
			{
				return GetString(VrDictionary.Tags.PerformedLocation);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PerformedLocation, VR.SH, value);
			}
		}

		/// <summary>
		/// Pairs with PerformedProcedureStepStartTime, and both are overwritten together by
		/// PerformedProcedureStepStartDateTime.
		/// </summary>
		public DateTime PerformedProcedureStepStartDate
		{
			get
			{
				return GetDate(VrDictionary.Tags.PerformedProcedureStepStartDate);
			}
			set
			{
				SetDate(VrDictionary.Tags.PerformedProcedureStepStartDate, value);
			}
		}

		public DateTime PerformedProcedureStepStartTime
		{
			get
			{
				return GetTime(VrDictionary.Tags.PerformedProcedureStepStartTime);
			}
			set
			{
				SetTime(VrDictionary.Tags.PerformedProcedureStepStartTime, value);
			}
		}

		/// <summary>
		/// The getter combines the date and time tags into one DateTime; the setter writes the date
		/// tag and then the time tag from the same value, so setting this also replaces what the
		/// separate StartDate and StartTime properties return.
		/// </summary>
		public DateTime PerformedProcedureStepStartDateTime
		{
			get
			{
				return GetCombinedDateTime(VrDictionary.Tags.PerformedProcedureStepStartDate, VrDictionary.Tags.PerformedProcedureStepStartTime);
			}

			set
			{
				SetDate(VrDictionary.Tags.PerformedProcedureStepStartDate, value);
				SetTime(VrDictionary.Tags.PerformedProcedureStepStartTime, value);
			}
		}


		public string PerformedProcedureStepID
		{
			get
			{
				return GetString(VrDictionary.Tags.PerformedProcedureStepId);
			}

			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PerformedProcedureStepId, VR.SH, value);
			}
		}

		public DateTime PerformedProcedureStepEndDate
		{
			get
			{
				return GetDate(VrDictionary.Tags.PerformedProcedureStepEndDate);
			}
			set
			{
				SetDate(VrDictionary.Tags.PerformedProcedureStepEndDate, value);
			}
		}

		public DateTime PerformedProcedureStepEndTime
		{
			get
			{
				return GetTime(VrDictionary.Tags.PerformedProcedureStepEndTime);
			}
			set
			{
				SetTime(VrDictionary.Tags.PerformedProcedureStepEndTime, value);
			}
		}

		/// <summary>
		/// Same pattern as the start properties, over the end date and end time tags; setting
		/// PerformedProcedureStepEndDate alone leaves the end time tag untouched.
		/// </summary>
		public DateTime PerformedProcedureStepEndDateTime
		{
			get
			{
				return GetCombinedDateTime(VrDictionary.Tags.PerformedProcedureStepEndDate, VrDictionary.Tags.PerformedProcedureStepEndTime);
			}

			set
			{
				SetDate(VrDictionary.Tags.PerformedProcedureStepEndDate, value);
				SetTime(VrDictionary.Tags.PerformedProcedureStepEndTime, value);
			}
		}

		/// <summary>
		/// Status is a CS string written as given; the setter does no case folding or value check.
		/// </summary>
		public string PerformedProcedureStepStatus
		{
			get
			{
				return GetString(VrDictionary.Tags.PerformedProcedureStepStatus);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PerformedProcedureStepStatus, VR.CS, value);
			}
		}

		public string PerformedProcedureStepDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.PerformedProcedureStepDescription);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PerformedProcedureStepDescription, VR.LO, value);
			}
		}

		public string CommentsOnThePerformedProcedureStep
		{
			get
			{
				return GetString(VrDictionary.Tags.CommentsOnTheScheduledProcedureStep);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.CommentsOnTheScheduledProcedureStep, VR.ST, value);
			}
		}

		public string PerformedProcedureTypeDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.PerformedProcedureTypeDescription);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PerformedProcedureTypeDescription, VR.LO, value);
			}
		}

		/// <summary>
		/// Each read adds an empty SQ element when the tag is absent, then builds a new
		/// ProcedureCodeSequenceIOD from the stored element.
		/// </summary>
		public ProcedureCodeSequenceIOD ProcedureCodeSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.ProcedureCodeSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.ProcedureCodeSequence, VR.SQ));
				}
				return new ProcedureCodeSequenceIOD(elist.Get(VrDictionary.Tags.ProcedureCodeSequence));
			}
		}

		/// <summary>
		/// The discontinuation reasons use the same ProcedureCodeSequenceIOD wrapper as the
		/// procedure codes, over their own tag.
		/// </summary>
		public ProcedureCodeSequenceIOD PerformedProcedureStepDiscontinuationReasonCodeSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.PerformedProcedureStepDiscontinuationReasonCodeSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.PerformedProcedureStepDiscontinuationReasonCodeSequence, VR.SQ));
				}
				return new ProcedureCodeSequenceIOD(elist.Get(VrDictionary.Tags.PerformedProcedureStepDiscontinuationReasonCodeSequence));
			}
		}
	}
}
