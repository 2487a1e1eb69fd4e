using System;
using System.IO;
using System.Threading;

using XPBurn;


namespace Meltavex.Applications.PacsViewer 
{
/// <summary>
/// Implementations of PatientCD creation using the XP Burn engine to create the CD.
/// </summary>
internal class XPPatientCDCreator : PatientCDCreator
{
    /// <summary>
    /// Created in CreateTempDirectory; every later step relies on that having run first.
    /// </summary>
    private XPBurnCD xpBurn;

    private ManualResetEvent burnCompletionEvent = new ManualResetEvent( false );
    private Exception        burnError = null;
    private string           tempImageDir = null;
    
    /// <summary>Constructs an opbject of <see cref="XPPatientCDCreator"/>.</summary>
	public XPPatientCDCreator() {}

    /// <summary>Empty method.</summary>  
    public override void Initialize() {}

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing">
    /// <c>true</c> to release both managed and unmanaged resources;
    /// <c>false</c> to release only unmanaged resources.
    /// </param>
	protected override void Dispose(bool disposing) 
    {
        if( disposing ) 
        {
            CleanupResources();
        }        
    }

    protected override void CreateTempDirectory()
    {
        xpBurn = new XPBurnCD();

        // A leftover ImageTemp is removed so the File.Copy calls below do not hit existing
        // targets.
        tempImageDir = Path.Combine( _stagingDir, "ImageTemp" );
        if ( Directory.Exists( tempImageDir ) )
        {
            Directory.Delete( tempImageDir, true );
        }
        Directory.CreateDirectory( tempImageDir );
    }

    protected override void CheckForDisc()
    {
        // Up to 15 rounds, one second apart. After round 1 the message shows 15 - 1 = 14 tries
        // left.
        int retryCount = 15;
        int tryCount = 1;

        UpdateStatusText( Strings.R_PatientCDCreator0021 );
        
        if ( xpBurn.RecorderDrives != null  &&  xpBurn.RecorderDrives.Count > 0 ) 
        {
            for ( ; tryCount <= retryCount; tryCount++ ) 
            {
                try 
                {
                    foreach ( string driveName in xpBurn.RecorderDrives ) 
                    {
                        xpBurn.BurnerDrive = driveName;
                        // The first drive with a blank disc stays selected as BurnerDrive.
                        if ( xpBurn.MediaInfo.isBlank ) 
                        {
                            return;
                        }
                    }

                    // No blank disc found.
                    UpdateStatusText( string.Format( Strings.PatientCDCreator_NoBlankDisc, retryCount - tryCount ) );
                }
                catch ( Exception ex ) 
                {
                    // Exceptions are retried until the last round, then wrapped.
                    if ( tryCount >= retryCount ) 
                    {
                        // tried retryCount times.
                        throw new Exception( Strings.XPPatientCDCreator0002, ex );
                    }
                    UpdateStatusText( ex.Message );
                }
                if ( _cancelEvent.WaitOne( 1000, false ) ) 
                {
                    // Cancel returns without a disc and without an exception.
                    return;
                }
            }
        }

        // There were no CD recorders or no blank disc was found.
        throw new Exception( Strings.XPPatientCDCreator0002 );
    }

    protected override void AddFile( string fileOnHD, string fileOnCD, bool isImageFile )
    {
        if ( isImageFile ) 
        {
            // HUG!  XP Burn does not seem to handle different file names in different
            // directories.  Must we rename the file with a '_' in the name, especially
            // due to the intermittent removal of files by the virus scanner.
            string fileOnHD_temp = Path.Combine( tempImageDir, fileOnHD.Substring( _dicomDir.Length + 1 ).Replace( '\\', '_' ) );
            // Copy without overwrite throws if two source paths flatten to the same name.
            File.Copy( fileOnHD, fileOnHD_temp );
            xpBurn.AddFile( fileOnHD_temp, fileOnCD );
        }
        else 
        {            
            xpBurn.AddFile( fileOnHD, fileOnCD );
        }
    }

    protected override void CheckDependencies()
    {
    }

    protected override void BurnCD()
    {
        // Subscribed before RecordDisc so an early completion is not missed.
        xpBurn.BurnComplete += new NotifyCompletionStatus( OnXPBurnComplete );
        xpBurn.RecordDisc( false, true );  // simulate, eject
        // Returns on completion or cancel. After a cancel burnError can still be null, so nothing
        // is thrown.
        WaitHandle.WaitAny( new WaitHandle[] { burnCompletionEvent, _cancelEvent } );

        if ( burnError != null ) 
        {
            throw burnError;
        }
    }

    /// <summary>
    /// Completion is reported here.
    /// </summary>
    private void OnXPBurnComplete( Exception ex ) 
    {
        burnError = ex;
        // A cancelled burn is reported with the same message as "no disc".
        if ( ex != null  &&  ex.Message == Strings.R_XPPatientCDCreator0003 ) // cancel was done
        {
            burnError = new Exception( Strings.XPPatientCDCreator0002 );
        }

        burnCompletionEvent.Set();
    }

    protected override void EndCDCreation()
    {
        // Reset so a later burn waits for its own completion.
        burnCompletionEvent.Reset();
        CleanupResources();
    }

    private void CleanupResources()
    {
        if ( xpBurn != null ) 
        {
            xpBurn.Dispose();
        }

        if ( tempImageDir != null ) 
        {
            Directory.Delete( tempImageDir, true );
            // Nulled so a second cleanup, from EndCDCreation and then Dispose, skips the delete.
            tempImageDir = null;
        }
    }
}
}
