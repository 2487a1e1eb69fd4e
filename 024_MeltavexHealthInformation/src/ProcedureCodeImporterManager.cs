/*
 * Discovers, holds and wires up procedure code importers. AddDefaults loads each *.importer.dll
 * next to the entry assembly and creates every concrete ProcedureCodeImporterBase subclass through
 * its parameterless constructor, then hands each one to Add. Add and Remove keep the private list
 * and the two logging subscriptions in step. While an importer is in the list, its Notify messages
 * become verbose log entries and its UnhandledException events become error entries. Failures
 * during creation, add and remove are logged rather than thrown, but null arguments throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Meltavex.HealthInformation
{
	public class ProcedureCodeImporterManager
	{
		/// <summary>
		/// Importers are kept in registration order. The same instance can be added twice, and it
		/// then holds two subscriptions of each handler.
		/// </summary>
		private List<ProcedureCodeImporterBase> _importers = new List<ProcedureCodeImporterBase>();

		/// <summary>
		/// With loadDefaults false the manager starts empty, and importers come only from Add.
		/// </summary>
		public ProcedureCodeImporterManager( bool loadDefaults )
		{
			if ( loadDefaults )
			{
				this.AddDefaults();
			}
		}

		/// <summary>
		/// The folder of the host executable. GetEntryAssembly returns null when no managed
		/// executable started the process, and the folder of this assembly is used in that case.
		/// </summary>
		private static string ImportersDirectory
		{
			get
			{
				Assembly entryAssembly = Assembly.GetEntryAssembly();
				if ( entryAssembly == null )
					entryAssembly = Assembly.GetExecutingAssembly();
				return Path.GetDirectoryName( entryAssembly.Location );
			}
		}

		private void OnImporterNotify( object sender, ProcedureCodeImporterBase.ProcedureCodeImporterEventArgs args )
		{
			Meltavex.Instrumentation.Logging.Default.Verbose( args.Message );
		}

		private void OnImporterUnhandledError( object sender, ProcedureCodeImporterBase.ProcedureCodeImporterEventArgs args )
		{
			Meltavex.Instrumentation.Logging.Default.Error( args.Message, args.Exception );
		}

		/// <summary>
		/// True only for concrete types that derive from ProcedureCodeImporterBase. The base type
		/// itself fails IsSubclassOf.
		/// </summary>
		private bool IsImporter( Type type )
		{
			if ( type.IsSubclassOf( typeof( ProcedureCodeImporterBase ) ) && !type.IsAbstract )
				return true;
			return false;
		}

		public void AddDefaults()
		{
			// Only the top folder is searched: a file named Foo.importer.dll matches, while
			// Foo.dll does not.
			string[] files = Directory.GetFiles( ProcedureCodeImporterManager.ImportersDirectory, "*.importer.dll", SearchOption.TopDirectoryOnly );
			foreach ( string file in files )
			{
				// LoadFrom and GetTypes sit outside the try. If an assembly cannot load, or one of
				// its types cannot load, the exception leaves AddDefaults and later files are not
				// scanned.
				var types = Assembly.LoadFrom( file ).GetTypes();
				foreach ( var type in types )
				{
					if ( type.IsClass && IsImporter( type ) )
					{
						try
						{
							// Each type needs a public parameterless constructor. Without one,
							// CreateInstance throws and the catch logs the type and file.
							ProcedureCodeImporterBase importer = Activator.CreateInstance( type ) as ProcedureCodeImporterBase;
							if ( importer == null )
								Meltavex.Instrumentation.Logging.Default.Warning( string.Format( "Unable to instantiate an importer {1} from the file '{0}'.", file, type.Name ) );
							else
								this.Add( importer );
						}
						catch ( Exception ex )
						{
							Meltavex.Instrumentation.Logging.Default.Error( string.Format( "Unable to instantiate an importer {1} from the file '{0}'.", file, type.Name ), ex );
						}
					}
				}
			}
		}

		public void Add( ProcedureCodeImporterBase importer )
		{
			// A null argument throws before any change is made. Other failures are logged and
			// swallowed.
			if ( importer == null )
				throw new ArgumentNullException( "importer", "Method Add does not accept a null importer parameter." );
			try
			{
				_importers.Add( importer );
				// The handlers are this manager's instance methods, so the importer holds a
				// reference to the manager until Remove detaches them.
				importer.Notify += OnImporterNotify;
				importer.UnhandledException += OnImporterUnhandledError;
			}
			catch ( Exception ex )
			{
				Meltavex.Instrumentation.Logging.Default.Error( string.Format( "Unable to add the specified importer." ), ex );
			}
		}

		public void Add( IEnumerable<ProcedureCodeImporterBase> importers )
		{
			if ( importers == null )
				throw new ArgumentNullException( "importers", "Method Add does not accept a null importers parameter." );
			try
			{
				// A null item makes the inner Add throw. That exception is logged here and ends
				// the loop, and the items added before it stay added.
				foreach ( var importer in importers )
					this.Add( importer );
			}
			catch ( Exception ex )
			{
				Meltavex.Instrumentation.Logging.Default.Error( string.Format( "Unable to add the specified importers." ), ex );
			}
		}

		public void Remove( ProcedureCodeImporterBase importer )
		{
			if ( importer == null )
				throw new ArgumentNullException( "importer", "Method Remove does not accept a null importer parameter." );
			try
			{
				// List.Remove drops only the first occurrence and does nothing for an importer
				// that is not listed. Unsubscribing a handler that is not attached also does
				// nothing.
				_importers.Remove( importer );
				importer.Notify -= this.OnImporterNotify;
				importer.UnhandledException -= this.OnImporterUnhandledError;
			}
			catch ( Exception ex )
			{
				Meltavex.Instrumentation.Logging.Default.Error( string.Format( "Unable to remove the specified importer." ), ex );
			}
		}

		public void Remove( IEnumerable<ProcedureCodeImporterBase> importers )
		{
			if ( importers == null )
				throw new ArgumentNullException( "importers", "Method Remove does not accept a null importers parameter." );
			try
			{
				// The copy is needed because RemoveAll passes _importers itself, and removing from
				// a List while enumerating it throws.
				foreach ( var importer in new List<ProcedureCodeImporterBase>( importers ) )
					Remove( importer );
			}
			catch ( Exception ex )
			{
				Meltavex.Instrumentation.Logging.Default.Error( string.Format( "Unable to remove the specified importers." ), ex );
			}
		}

		public void RemoveAll()
		{
			// Removes and unhooks every importer, so the list ends empty unless an error stops the
			// loop; such an error is logged.
			this.Remove( _importers );
		}
	}
}
