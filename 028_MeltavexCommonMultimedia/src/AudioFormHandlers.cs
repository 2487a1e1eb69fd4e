using System.Windows.Forms;

namespace Meltavex.Common.Multimedia
{
   /// <summary>
   /// Handler of AudioForm.AudioSaving.
   /// </summary>
   public delegate void AudioSavingHandler(object sender, AudioSavingEventArgs args);

   /// <summary>
   /// Handler of AudioForm.AudioSaved.
   /// </summary>
   public delegate void AudioSavedHandler(object sender, AudioSavedEventArgs args);

   /// <summary>
   /// Handler of AudioForm.AudioFormFinishing.
   /// </summary>
   public delegate void AudioFormFinishingHandler(object sender, AudioFormFinishingEventArgs args);

   /// <summary>
   /// Handler of AudioForm.AudioFormFinished.
   /// </summary>
   public delegate void AudioFormFinishedHandler(object sender, AudioFormFinishedEventArgs args);

   /// <summary>
   /// Used by the audio forms to move ProcessCommand onto their UI thread.
   /// </summary>
   public delegate void ProcessCommandHandler(KeyEventArgs args);
}
