using System.Globalization;
using System.ServiceModel;
using Meltavex.Common.Remoting;
using System.Collections.Generic;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Contains methods to query the database for site information
    /// </summary>
    [ServiceContract]
    public interface ISiteData
        : IPrinterData 
        , IFindingsData 
        , ILexiconData
        , IModalitiesData
        , IReportsData
        , IDocumentData
        , IOrthopedicTemplateData
        , IHL7Data
        , IBarcodeData
        , IVersionData
        , INotificationData
        , IDicomLabelsData
        , IDicomSourceData
        , IArchiveData
        , IToolData
        , IPacsUserAuthentication
        , IQuerySettingsData
        , INovaExchangeSettings
        , IDictationSettings
        , IDicomTagReplacementSettings
    {
        /// <summary>
        /// Finds the integration point with the given server address, or the first
        /// integration point if one was not found.
        /// </summary>
        /// <param name="serverAddress">The address of the server calling the service.</param>
        /// <returns>The IntegrationPoint matching the server address, or the first integration point if 
        /// a matching server address was not found.</returns>
        IntegrationPoint GetBestIntegrationPoint(string serverAddress);

        /// <summary>
        /// Because it has a setter, callers can replace the whole array, which changes the
        /// candidates GetBestIntegrationPoint searches.
        /// </summary>
        IntegrationPoint[] IntegrationPoints { get; set; }

        /// <summary>
        /// Sets a site-wide switch; GetBypassReferringMedicalGroupRestrictions reads back the same
        /// value.
        /// </summary>
        void BypassReferringMedicalGroupRestrictions(bool isBypassed);

        bool GetBypassReferringMedicalGroupRestrictions();

        /// <summary>
        /// Read-only, so it has to be changed through site settings and not through this interface.
        /// </summary>
        bool UseObjectStore { get; }

        bool RouteWhenAssigned();

        List<AbstractSyntax> ReadAbstractSyntaxes();

        void InsertAbstractSyntax(string uid);

        List<ExtraElementInfo> ReadExtraElements();

        void ContactSupport(string user, string message);

        void SubmitFeedback(string user, string message);

        /// <summary>
        /// Returns a list even though it creates a single user from one name.
        /// </summary>
        List<UnknownUserInfo> CreateUnknownUser(string firstName, string lastName);

        List<UnknownUserInfo> ReadUnknownUser(int unknownUserID);

        void DeleteUnknownUser(int unknownUserID);

        /// <summary>
        /// The culture argument allows a different file to be returned for each language.
        /// </summary>
        byte[] GetSiteFile(FileType fileType, CultureInfo culture);

        SiteCompanyInfo GetCompanyInfo();

        string ImageRootPath { get; }

        bool ForceIndirectUserAuditing { get; }

        string Url { get; }
    }
}
