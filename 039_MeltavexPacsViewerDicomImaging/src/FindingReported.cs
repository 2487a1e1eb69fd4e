namespace Meltavex.Pacs.ViewerDicomImaging {
    /// <summary>
    /// Delegate definition to handle a request to return the finding information
    /// corresponding to the finding name and finding type passed in.
    /// A finding is defined as some field in the image.  The type of finding, for
    /// example, Tuberculoses, IPD Titration or Flu.  The name of the finding is typically
    /// the name of the radiologist or doctor who saw the findings.  There can be many 
    /// findings of a particular type and each one with a different find name.
    /// </summary>
    /// <param name="findingType">The type of finding to look for.</param>
    /// <param name="findingName">The name of the finding to look for.</param>
    public delegate void FindingRequestedHandler(string findingType, string findingName);

    /// <summary>
    /// The event raised to return a finding after a request was made for a finding information.
    /// </summary>
    /// <remarks>
    /// This is raised in response to <see cref="FindingRequestedHandler">FindingRequestedHandle</see>.
    /// </remarks>
    /// <param name="datasetUID">The dataset that the finding has information about.</param>
    /// <param name="finding">The finding that was located.  This may be null if no finding was found.</param>
    public delegate void FindingReportedHandler(string datasetUID, IFinding finding);

}
