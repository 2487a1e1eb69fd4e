namespace Meltavex.Common.Multimedia
{
   /// <summary>
   /// How an audio form is being finished: its dictation saved, or thrown away.
   /// </summary>
   public enum FinishActionTypes
   {
      Save,
      Cancel
   }
}
