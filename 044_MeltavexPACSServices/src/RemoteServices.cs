using System;
using System.Collections.Generic;
using Meltavex.PACS.Services;
using Meltavex.Common.Remoting;
using Meltavex.HealthInformation;
using Meltavex.Integration.RIS;
using Meltavex.Pacs.Anonymizer;
using Meltavex.Integration.PACS;
using Meltavex.Storage;

namespace Meltavex.PACS.Services
{
	/// <summary>
	/// Remote service interface accessors
	/// </summary>
	public class RemoteServices
	{
		/// <summary>
		/// Maps each interface type to the remote service name used to reach it. It is filled in
		/// the static constructor and may later be extended by RegisterServiceInterface.
		/// </summary>
		private static readonly Dictionary<Type, string> _interfaceToServiceMap;
		public const int BinarySerializationMinimum = 200;

		/// <summary>
		/// The map is filled before any static member can run, so lookups never see an empty map.
		/// </summary>
		static RemoteServices( )
		{
			_interfaceToServiceMap = new Dictionary<Type, string>( );
			RegisterServiceInterfaces( );
		}

		/// <summary>
		/// Retrieves the remote object of type IPatientData.
		/// </summary>
		/// <param name="computer">Name or IP address of the target computer.</param>
		/// <param name="port">The port number of the target computer.</param>
		/// <returns>An IPatientData interface.</returns>
		public static IPatientData GetPatientData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IPatientData>( PacsServiceNames.PatientDataService.ToString( ), computer, port );
		}

		public static Meltavex.Integration.PACS.IIntegration GetIntegrationData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<Meltavex.Integration.PACS.IIntegration>( PacsServiceNames.IntegrationService.ToString( ), computer, port );
		}

		/// <summary>
		/// The restore-points interface is served by the patient data service, not by a service of
		/// its own.
		/// </summary>
		public static IRestorePointsData GetDeletedStudiesData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IRestorePointsData>( PacsServiceNames.PatientDataService.ToString( ), computer, port );
		}

		public static IPassThroughPatientDataService GetDicomPassThroughPatientData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IPassThroughPatientDataService>( PacsServiceNames.DicomPassthroughPatientDataService.ToString( ), computer, port );
		}

		/// <summary>
		/// All routing interfaces resolve to the same RoutingDataService endpoint.
		/// </summary>
		public static IReadDestination GetDestinationData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IReadDestination>( PacsServiceNames.RoutingDataService.ToString( ), computer, port );
		}
		public static IRouteErrors GetRouteErrorsData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IRouteErrors>( PacsServiceNames.RoutingDataService.ToString( ), computer, port );
		}
		public static IRouteHistory GetRouteHistoryData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IRouteHistory>( PacsServiceNames.RoutingDataService.ToString( ), computer, port );
		}
		public static IRouteQueue GetRouteQueueData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IRouteQueue>( PacsServiceNames.RoutingDataService.ToString( ), computer, port );
		}
		public static IRouteRelatedHistory GetRouteRelatedHistoryData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IRouteRelatedHistory>( PacsServiceNames.RoutingDataService.ToString( ), computer, port );
		}

		public static IRouteRule GetRouteRuleData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IRouteRule>( PacsServiceNames.RoutingDataService.ToString( ), computer, port );
		}

		public static ISiteData GetSiteData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<ISiteData>( PacsServiceNames.SiteDataService.ToString( ), computer, port );
		}

		/// <summary>
		/// Later assignments for the same type replace earlier ones. Several interfaces share
		/// SiteDataService, and IStorage uses a literal service name.
		/// </summary>
		private static void RegisterServiceInterfaces( )
		{
			_interfaceToServiceMap[typeof( IBarcodeData )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IChangeProcedureCodes )] = Meltavex.HealthInformation.ServiceNames.ProcedureCodesService.ToString( );
			_interfaceToServiceMap[typeof( IChangeProcedureCodeRelationships )] = Meltavex.HealthInformation.ServiceNames.ProcedureCodeRelationshipsService.ToString( );
			_interfaceToServiceMap[typeof( IDicomLabelsData )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IDicomSourceData )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IDocumentData )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IFacilityDetails )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IFindingsData )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IGraphicProvider )] = PacsServiceNames.GraphicProviderService.ToString( );
			_interfaceToServiceMap[typeof( Meltavex.Integration.RIS.IIntegration )] = PacsServiceNames.RISIntegrationService.ToString( );
			_interfaceToServiceMap[typeof( ILexiconData )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IModalitiesData )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( INotificationData )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IOptionData )] = PacsServiceNames.OptionDataService.ToString( );
			_interfaceToServiceMap[typeof( IOrthopedicTemplateData )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IPathologyData )] = PacsServiceNames.PathologyDataService.ToString( );
			_interfaceToServiceMap[typeof( IPrinterData )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IReadProcedureCodes )] = Meltavex.HealthInformation.ServiceNames.ProcedureCodesService.ToString( );
			_interfaceToServiceMap[typeof( IReadProcedureCodeRelationships )] = Meltavex.HealthInformation.ServiceNames.ProcedureCodeRelationshipsService.ToString( );
			_interfaceToServiceMap[typeof( IReadDestination )] = PacsServiceNames.RoutingDataService.ToString( );
			_interfaceToServiceMap[typeof( IReportsData )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IRouteQueue )] = PacsServiceNames.RoutingDataService.ToString( );
			_interfaceToServiceMap[typeof( ISiteData )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IQuerySettingsData )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IDictationSettings )] = PacsServiceNames.SiteDataService.ToString( );
			_interfaceToServiceMap[typeof( IStorage )] = "StorageService";
			_interfaceToServiceMap[typeof( ITeachingFileMapData )] = PacsServiceNames.TeachingFileDataService.ToString( );
			_interfaceToServiceMap[typeof( IAnonymizer )] = Meltavex.Pacs.Anonymizer.ServiceNames.AnonymizationService.ToString( );
		}

		/// <summary>
		/// Adds or replaces a mapping without taking the lock that GetMeltavexServiceInterface
		/// takes, so registering while other threads look up services is not synchronized.
		/// </summary>
		public static void RegisterServiceInterface( Type T, string serviceName )
		{
			_interfaceToServiceMap[T] = serviceName;
		}

		/// <summary>
		/// Only interfaces in the map can be resolved; any other type throws. The lock is held
		/// while the remote object is obtained.
		/// </summary>
		public static TRequestedInterface GetMeltavexServiceInterface<TRequestedInterface>( String ipAddress, Int32 port )
		{
			lock ( _interfaceToServiceMap )
			{
				string service;
				if ( _interfaceToServiceMap.TryGetValue( typeof( TRequestedInterface ), out service ) )
				{
					return RemotingHelper.GetRemoteObject<TRequestedInterface>( service, ipAddress, port );
				}
				throw new Exception( Strings.ServiceInterfaceNotRegistered );
			}
		}

		/// <summary>
		/// Retrieves the remote object of type IPrinterData.
		/// </summary>
		/// <param name="computer">Name or IP address of the target computer.</param>
		/// <param name="port">The port number of the target computer.</param>
		/// <returns>An IPrinterData interface.</returns>
		public static IPrinterData GetPrinterData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IPrinterData>( PacsServiceNames.SiteDataService.ToString( ), computer, port );
		}

		/// <summary>
		/// Retrieves the remote object of type IFindingsData.
		/// </summary>
		/// <param name="computer">Name or IP address of the target computer.</param>
		/// <param name="port">The port number of the target computer.</param>
		/// <returns>An IFindingsData interface.</returns>
		public static IFindingsData GetCriticalFindingsData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IFindingsData>( PacsServiceNames.SiteDataService.ToString( ), computer, port );
		}

		/// <summary>
		/// Retrieves the remote object of type ILexiconData.
		/// </summary>
		/// <param name="computer">Name or IP address of the target computer.</param>
		/// <param name="port">The port number of the target computer.</param>
		/// <returns>An ILexiconData interface.</returns>
		public static ILexiconData GetLexiconData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<ILexiconData>( PacsServiceNames.SiteDataService.ToString( ), computer, port );
		}

		/// <summary>
		/// Retrieves the remote object of type IModalitiesData.
		/// </summary>
		/// <param name="computer">Name or IP address of the target computer.</param>
		/// <param name="port">The port number of the target computer.</param>
		/// <returns>An IModalitiesData interface.</returns>
		public static IModalitiesData GetModalitiesData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IModalitiesData>( PacsServiceNames.SiteDataService.ToString( ), computer, port );
		}

		/// <summary>
		/// Retrieves the remote object of type IFacilityDetails.
		/// </summary>
		/// <param name="computer">Name or IP address of the target computer.</param>
		/// <param name="port">The port number of the target computer.</param>
		/// <returns>An IFacilityDetails interface.</returns>
		public static IFacilityDetails GetFacilityDetailsData( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IFacilityDetails>( PacsServiceNames.SiteDataService.ToString( ), computer, port );
		}

		/// <summary>
		/// Retrieves the remote object of type IDatasetProvider.
		/// </summary>
		/// <param name="computer">Name or IP address of the target computer.</param>
		/// <param name="port">The port number of the target computer.</param>
		/// <returns>An IDatasetProvider interface.</returns>
		public static IDatasetProvider GetDatasetProvider( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IDatasetProvider>( PacsServiceNames.DatasetProviderService.ToString( ), computer, port );
		}

		/// <summary>
		/// Retrieves the remote object of type IGraphicProvider.
		/// </summary>
		/// <param name="computer">Name or IP address of the target computer.</param>
		/// <param name="port">The port number of the target computer.</param>
		/// <returns>An IGraphicProvider interface.</returns>
		public static IGraphicProvider GetGraphicProvider( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IGraphicProvider>( PacsServiceNames.GraphicProviderService.ToString( ), computer, port );
		}

		/// <summary>
		/// The service name is a literal rather than a PacsServiceNames value.
		/// </summary>
		public static IDicomRequestProcessor GetDicomArchive( string computer, int port )
		{
			return RemotingHelper.GetRemoteObject<IDicomRequestProcessor>( "DicomArchive", computer, port );
		}

		/// <summary>
		/// This method is a delegate
		/// </summary>
		private delegate void TestDelegate( IRemoteDiagnostics connection, byte[] buffer );

		/// <summary>
		/// Worker routine that calls the "test" method of the given connection and supplies the given buffer.
		/// </summary>
		private static void Test( IRemoteDiagnostics connection, byte[] buffer )
		{
			connection.Test( buffer );
		}

		/// <summary>
		/// Call the "Test" method of the given connection and supply the buffer (or null if no buffer
		/// was supplied), then wait no longer for the return than the given timeout in milliseconds.
		/// </summary>
		/// <returns>The amount of time in milliseconds that it took</returns>
		/// <exception cref="TimeoutException">When the remote target doesn't respond within 
		/// the given timeout time</exception>
		public static TimeSpan TestConnection( IRemoteDiagnostics connection, byte[] buffer, TimeSpan timeout )
		{
			// Running the call asynchronously lets the caller give up after the timeout instead of
			// blocking on an unresponsive endpoint.
			TestDelegate d = Test;
			// TickCount wraps after about 24.9 days of uptime; the subtraction in int still gives
			// the right elapsed time across one wrap.
			int Start = Environment.TickCount;
			IAsyncResult ir = d.BeginInvoke( connection, buffer, null, null );

			// On a timeout the remote call keeps running in the background and EndInvoke is never
			// called for it.
			if ( !ir.AsyncWaitHandle.WaitOne( timeout, true ) )
			{
				throw new TimeoutException( timeout.ToString( ) );
			}

			// EndInvoke rethrows any exception raised by the remote Test call.
			d.EndInvoke( ir );

			// Clamped to at least 1 ms, so a test finishing within one tick never reports zero;
			// for example, a 0 ms difference is reported as 1 ms.
			return TimeSpan.FromMilliseconds( Math.Max( 1, Environment.TickCount - Start ) );
		}
	}
}
