namespace Meltavex.PACS.Services
{
	using System;
	using System.Linq;
	using static Meltavex.Instrumentation.Logging;

	/// <summary>
	/// Defines a set of logging context fields that are valid for MeltavexServices.
	/// </summary>
	/// <remarks>
	/// Using a static class could simplify the code, but would prevent more than 
	/// one instance of a service layer module from running if two modules with 
	/// overlapping patient groups happen to collide.
	/// </remarks>
	public partial class PatientContext : Context
	{
	    /// <summary>
	    /// The setters are write-only. Null or empty input is ignored, so any earlier value stays
	    /// in place.
	    /// </summary>
	    public string PatientGroup { set { if(!String.IsNullOrEmpty(value)) this["Group"] = value; } }

	    public string PatientID { set { if(!String.IsNullOrEmpty(value)) this["PID"] = value; } }

	    /// <summary>
	    /// This setter refreshes the combined "Name" entry as "Last, First". If no last name is
	    /// present yet, it yields ", Jane".
	    /// </summary>
	    public string PatientFirstName { set { if(!String.IsNullOrEmpty(value)) {this["FirstName"] = value;
                                                     this["Name"] = string.Format("{0}, {1}", this.ContainsKey("LastName")?this["LastName"]:"", value);} } }

	    /// <summary>
	    /// Setting Doe and then Jane, in either order, ends with "Name" as "Doe, Jane". The second
	    /// setter to run rebuilds "Name" using the value stored earlier.
	    /// </summary>
	    public string PatientLastName { set { if(!String.IsNullOrEmpty(value)) {this["LastName"] = value;
                                                     this["Name"] = string.Format("{0}, {1}", value, this.ContainsKey("FirstName")?this["FirstName"]:"");} } }

	}
}
