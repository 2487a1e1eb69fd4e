namespace Meltavex.Common.Multimedia
{
   /// <summary>
   /// The modes MCI reports for an audio element ("status ALIAS mode"). AudioController.Mode
   /// parses the reply by name, ignoring case; any other reply is Unknown.
   /// </summary>
   public enum AudioModes
   {
      Unknown,
      Recording,
      Playing,
      Paused,
      Stopped
   }
}
