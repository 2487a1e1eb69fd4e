using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Meltavex.Common.Multimedia
{
   /// <summary>
   ///
   /// This class helps in performing play and record operations of an audio. Default file format supported is
   /// *.wav
   /// This class utilizes Window Media Control Interface(MCI). For more infor refer to documention on MSDN about:
   ///
   /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/multimed/mci_6f1m.asp
   ///
   /// </summary>
   public class AudioController
   {
      /// <summary>
      /// GetElapsedTime combines this value with _elapsedTime. It is set only when recording
      /// starts, not when recording pauses or stops.
      /// </summary>
      private DateTime _lastTimerReset;                 // What DateTime.Now was when the timer was last reset
      private TimeSpan _elapsedTime = new TimeSpan(0);  // How much time had elapsed when it was reset
      private string _alias;                            // Our alias to use when speaking to MCI

      /// <summary>
      /// With CharSet.Auto on Windows NT platforms, strings marshal as UTF-16, which matches the
      /// wide entry points named here.
      /// </summary>
      [DllImport("winmm.dll", EntryPoint = "mciSendStringW", CharSet=CharSet.Auto)]
      protected static extern int mciSendString(string command, StringBuilder returnBuffer, int returnBufferSizeInCharacters, IntPtr hwndCallback);
      [DllImport("winmm.dll", EntryPoint = "mciGetErrorStringW", CharSet=CharSet.Auto)]
      protected static extern int mciGetErrorString(int errorCode, StringBuilder errorText, int errorTextSize);

      /// <summary>
      /// Alias for the audio
      /// </summary>
      public string Alias
      {
         get { return _alias; }
      }

      /// <summary>
      /// Static and not synchronized, so every recording instance in the process gets a distinct
      /// alias only when they are created from one thread. The playback constructor always uses the
      /// fixed alias "playback", so only one playback instance can be open at a time.
      /// </summary>
      static private int currentID = 0;
      private bool _supportsCompression = true;
      private string _compressionParams = string.Empty;

      //=========================================================================
      // AudioController()
      //=========================================================================
      /// <summary>
      /// Default constructor. Creates an alias for the audio that can be used later to do play or record.
      /// </summary>
      public AudioController()
      {
         // The alias must be set before any command is sent, because every command substitutes it
         // for the ALIAS token.
         _alias = "capture_" + currentID++;
         SendStringCommand(@"open new type waveaudio alias ALIAS");
         // Recording format is 8-bit mono at 11025 samples per second, about 11 KB per second of
         // audio. Time format is set to milliseconds, so Position and Length report milliseconds.
         SendStringCommand(@"set ALIAS time format milliseconds bitspersample 8 channels 1 samplespersec 11025");
      }

      //=========================================================================
      // AudioController()
      //=========================================================================
      /// <summary>
      /// Constructor to play an existing file.
      /// </summary>
      ///
      /// <param name="fileName"> Name of the audio file to be played </param>
      public AudioController(string fileName)
      {
         _alias = "playback";
         // The file name is quoted so paths containing spaces reach MCI as one argument.
         SendStringCommand(string.Format(@"open ""{0}"" alias ALIAS", fileName));
         SendStringCommand(@"set ALIAS time format milliseconds");
      }

      #region Properties

      //------------------------------------------------------------------------
      // Mode
      //
      //   Returns the current mode, such as recording or stopped.
      //------------------------------------------------------------------------
      //<<<PROPERTIES
      public AudioModes Mode
      {
         get
         {
            // The "wait" flag makes the call return only after MCI has answered. Mode text MCI
            // reports that does not match any AudioModes name becomes Unknown, so callers never
            // see a parse exception.
            string status = SendStringQuery(@"status ALIAS mode wait");
            try
            {
               return (AudioModes)Enum.Parse(typeof(AudioModes), status, true);
            } catch (ArgumentException)
            {
               return AudioModes.Unknown;
            }
         }
      }
      //>>>PROPERTIES

      //------------------------------------------------------------------------
      // Position
      //
      //   Returns the current postion in the playback.
      //------------------------------------------------------------------------
      public int Position
      {
         get
         {
            // A non-numeric reply from MCI makes Int32.Parse throw FormatException.
            return Int32.Parse(SendStringQuery("status ALIAS position wait"));
         }
      }


      public bool SupportsCompression
      {
         get
         {
            return _supportsCompression;
         }
         set
         {
            _supportsCompression = value;
         }
      }
      
      public string CompressionParams
      {
         get
         {
            return _compressionParams;
         }
         set
         {
            _compressionParams = (value == null ? String.Empty : value);
         }
      }
      #endregion

      #region Operations

      //------------------------------------------------------------------------
      // Record
      //
      //   Starts recording if any previous audio is lost.
      //------------------------------------------------------------------------
      //<<<RECORD
      public void Record()
      {
         // "overwrite" replaces audio from the current position instead of inserting it.
         SendStringCommand(@"record ALIAS overwrite");
         ResetTimer();
      }
      //>>>RECORD

      public void Seek(int newPosition)
      {
         SendStringCommand(string.Format(@"seek ALIAS to {0}", newPosition.ToString()));
         // Re-reads the actual position after the seek, because MCI may clamp the requested value.
         SetElapsedTime(this.Position);
      }

      //------------------------------------------------------------------------
      // Play
      //
      //   Plays the stream of recorded chunks from position 0
      //------------------------------------------------------------------------
      //<<<PLAY
      public void Play()
      {
         SendStringCommand(@"play ALIAS");
      }
      //>>>PLAY

      //------------------------------------------------------------------------
      // Pause
      //
      //   Pauses recording if recording is in progress. Calling record or resume
      //   will start/resume recording again from where it was paused.
      //------------------------------------------------------------------------
      //<<<PAUSE
      public void Pause()
      {
         // Pausing an element that is already paused or stopped is skipped. The elapsed time is
         // still resynced from the position in every case.
         switch (Mode)
         {
            case AudioModes.Paused:
               break;
            case AudioModes.Stopped:
               break;
            default:
               SendStringCommand(@"pause ALIAS wait");
               break;
         }
         SetElapsedTime(this.Position);
      }
      //>>>PAUSE

      //------------------------------------------------------------------------
      // Resume
      //
      //  Resumes recording if it was paused earlier.
      //------------------------------------------------------------------------
      //<<<RESUME
      public void Resume()
      {
         SendStringCommand(@"resume ALIAS");
      }
      //>>>RESUME

      //------------------------------------------------------------------------
      // Stop
      //
      //   Stops recording. Calling record again will erease any previously recorded audio.
      //------------------------------------------------------------------------
      //<<<STOP
      public void Stop()
      {
         SendStringCommand(@"stop ALIAS wait");
         SetElapsedTime(this.Position);
      }
      //>>>STOP

      //------------------------------------------------------------------------
      // Length
      //
      //   Returns the lenght of the audio recorded. If playing, this will return
      //   the lenght of the available audio that is being played.
      //------------------------------------------------------------------------
      //<<<LENGTH

      public int Length
      {
         get
         {
            return Int32.Parse(SendStringQuery(@"status ALIAS length wait"));
         }
      }
      //>>>>LENGTH

      //------------------------------------------------------------------------
      //
      // Close
      //
      //   Deallocates memory used.
      //
      //------------------------------------------------------------------------
      //<<<CLOSE
      public void Close()
      {
         SendStringCommand(@"close ALIAS");
      }
      //>>>CLOSE

      //------------------------------------------------------------------------
      // Save
      //
      //   Saves the outputof the recorded chunks as filename file.
      //   Many different formats may be supported. Only *.wav format is tested here.
      //------------------------------------------------------------------------\
      //<<<SAVE
      public void Save(string fileName)
      {
         // A paused recording is resumed and then stopped in the next step. This leaves the
         // element in a stopped state before "save" runs.
         if (Mode == AudioModes.Paused)
         {
            Resume();
         }

         if (Mode == AudioModes.Recording)
         {
            Stop();
         }

         // If we're compressing, record it in the normal format then compress.
         string outputFileName = fileName;
         if ( _supportsCompression )
         {
            // The raw wave audio is saved beside the target with ".org" appended. The compressor
            // then writes the final file under the requested name. The ".org" file is left on disk
            // afterward.
            outputFileName = fileName + ".org";   // Note, if the format changes then the compression app also needs this change.
         }

         // The target name is quoted so paths with spaces reach MCI as one argument.
         SendStringCommand( String.Format(@"save ALIAS {0}", String.Format("\"{0}\"", outputFileName) ));

         if ( _supportsCompression )
         {
            var audioCompressor = new AudioCompressor();
            audioCompressor.CompressionParams = CompressionParams;
            audioCompressor.Compress(fileName + ".org", fileName);
         }
      }
      //>>>SAVE

      #endregion

      #region Internal methods

      //------------------------------------------------------------------------
      //
      // SendStringQuery
      //
      // Send MCI to run a query. Create and initialize the PInvoke structure,
      // and marshal it to the unmanaged code. Check the return value and throw
      // an exception if there is an error.  Reference the MCI documentation for
      // more information.  the returnBuffer is recreated each time in case the
      // client is not expecting to play/record more than once.
      //------------------------------------------------------------------------
      //<<<SENDSTRINGQUERY
      protected string SendStringQuery(string command)
      {
         // Every occurrence of the text "ALIAS" is replaced, including any inside file names or
         // other arguments.
         command = command.Replace("ALIAS", Alias);
         StringBuilder returnBuffer = new StringBuilder(1024);
         // A nonzero return is an MCI error code, and it is turned into an exception that includes
         // the expanded command. Replies longer than the 1024-character buffer are truncated.
         int returnValue = mciSendString(command, returnBuffer, 1024, IntPtr.Zero);
         if( returnValue != 0)
         {
            throw new ApplicationException(
               string.Format(Strings.AudioController0002, command, GetErrorDescription(returnValue)));
         }

         return returnBuffer.ToString();
      }
      //>>>SENDSTRINGQUERY

      //------------------------------------------------------------------------
      //
      // SendStringCommand
      //
      // Send MCI to run a command. Create and initialize the PInvoke structure,
      // and marshal it to the unmanaged code. Check the return value and throw
      // an exception if there is an error.  Reference the MCI documentation for
      // more information.  the returnBuffer is recreated each time in case the
      // client is not expecting to play/record more than once.
      //------------------------------------------------------------------------
      //
      //<<<SENDSTRINGCOMMAND
      protected void SendStringCommand(string command)
      {
         command = command.Replace("ALIAS", Alias);
         StringBuilder returnBuffer = new StringBuilder(1024);
         int returnValue = mciSendString(command, returnBuffer, 1024, IntPtr.Zero);
         if( returnValue != 0 )
         {
            throw new ApplicationException(
               string.Format(Strings.AudioController0002, command, GetErrorDescription(returnValue)));
         }
      }
      //>>>SENDSTRINGCOMMAND


      //------------------------------------------------------------------------
      //
      // GetErrorDescription
      //
      // Get a description of the MCI error code, to keep from having to
      // remember it later on. Create a string to hold the description from MCI,
      // and marshal it to the unmanaged code.  Check the return value and
      // return a description of the MCI error code or an unknown error code.
      //------------------------------------------------------------------------
      //<<<GETERRORDESC
      protected string GetErrorDescription(int errorCode )
      {
         // Zero means success, so there is no MCI text to look up for it.
         if (errorCode == 0)
         {
            return Strings.R_AudioController0004;
         }

         string description = string.Format(Strings.AudioController0003, errorCode);

         StringBuilder buffer = new StringBuilder(1024);
         // mciGetErrorString returns nonzero on success. On failure the formatted code message
         // built above is kept.
         int returnValue = mciGetErrorString(errorCode, buffer, 1024);
         if( returnValue != 0 )
         {
            description = buffer.ToString();
         }

         return description;
      }
      //>>>GETERRORDESC

      //------------------------------------------------------------------------
      //
      // ResetTimer
      //
      // Set our to track elapsed time.
      //
      //------------------------------------------------------------------------
      //<<<RESETTIMER
      protected void ResetTimer()
      {
         _lastTimerReset = DateTime.Now;
      }
      //>>>RESETTIMER

      //------------------------------------------------------------------------
      //
      // SetElapsedTime
      //
      // Set the elapsed time
      //
      //------------------------------------------------------------------------
      //<<<SETELAPSEDTIME
      protected void SetElapsedTime(int milliseconds)
      {
         _elapsedTime = TimeSpan.FromMilliseconds(milliseconds);
      }
      //>>>SETELAPSEDTIME

      //------------------------------------------------------------------------
      //
      // GetElapsedTime
      //
      // Return the total elapsed time
      //
      //------------------------------------------------------------------------
      //<<<GETELAPSEDTIME
      public int GetElapsedTime()
      {
         // After a Seek, Pause or Stop the reset time stays at the last Record, so the wall-clock
         // term keeps growing. The value is accurate only while recording continues from Record.
         TimeSpan timeCalc = _elapsedTime + (DateTime.Now - _lastTimerReset) ;
         return (int)timeCalc.TotalMilliseconds;
      }
      //>>>GETELAPSEDTIME


      #endregion
   }
}
