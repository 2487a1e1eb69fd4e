using System.Windows.Forms;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Message filter that sends key-down messages, including Alt combinations, to the current
    /// audio form as dictation commands.
    /// </summary>
    public class AudioMessageFilter : IMessageFilter
    {
        #region [ IMessageFilter Implementation ]
        
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            if (m.Msg == 0x100 /*WM_KEYDOWN*/ || m.Msg == 0x104 /*WM_SYSKEYDOWN*/)
            {
                //The virtual key code of the key that is being pressed is packed in the
                //  WParam of m
                Keys k = (Keys)(int)m.WParam.ToInt64();

                // The key code comes only from WParam, so modifier keys are not part of the Keys
                // value passed on.
                return Handled(new KeyEventArgs(k));
            }
            
            return false;
        }
        
        #endregion
        
        #region [ Key Handling ]
        
        private bool Handled(KeyEventArgs args)
        {
            if (AudioForms.Current != null)
                AudioForms.Current.ProcessCommand(args);
            
            // The message is swallowed only when the audio form marks the key as handled. When
            // there is no audio form it always passes through.
            return args.Handled;
        }

        #endregion
    }
}
