/*
 * Set-only properties that copy route rule values into the string-keyed indexer of the Context
 * base. A setter writes only for a non-null number or date or a non-empty string, so null or empty
 * leaves any earlier entry under that key in place. Numbers become their ToString text, e.g.
 * Priority 3 stores "3".
 */
namespace Meltavex.PACS.Services
{
	using System;
	using static Meltavex.Instrumentation.Logging;

	/// <summary>
	/// Defines a set of logging context fields that are valid for MeltavexServices's route rule logging.
	/// </summary>
	public class RouteRuleContext : Context
	{
	    /// <summary>
	    /// The key is "RuleID", not the property name.
	    /// </summary>
	    public int? RouteRuleID { set { if(value != null) this["RuleID"] = value.ToString(); } }

	    public int? DestinationID { set { if(value != null) this["DestinationID"] = value.ToString(); } }

        public int? Active { set { if (value != null) this["Active"] = value.ToString(); } }

	    /// <summary>
	    /// ToShortDateString drops the time and follows the current culture, so Start and Stop
	    /// entries differ between cultures.
	    /// </summary>
	    public DateTime? Start { set { if(value != null) this["Start"] = value.Value.ToShortDateString(); } }

	    public DateTime? Stop { set { if(value != null) this["Stop"] = value.Value.ToShortDateString(); } }

        public int? DaysOfTheWeek { set { if (value != null) this["DaysOfTheWeek"] = value.ToString(); } }

        public int? Priority { set { if (value != null) this["Priority"] = value.ToString(); } }

        public int? Radiologist { set { if(value != null) this["Radiologist"] = value.ToString(); } }
        
        public int? Physician { set { if (value != null) this["Physician"] = value.ToString(); } }

        public string Modality { set { if (!String.IsNullOrEmpty(value)) this["Modality"] = value; } }

        public string Custom1 { set { if (!String.IsNullOrEmpty(value)) this["Custom1"] = value; } }

        public string Custom2 { set { if (!String.IsNullOrEmpty(value)) this["Custom2"] = value; } }

        public string Custom3 { set { if (!String.IsNullOrEmpty(value)) this["Custom3"] = value; } }

        public string DestinationName { set { if (!String.IsNullOrEmpty(value)) this["DestinationName"] = value; } }
	}
}
