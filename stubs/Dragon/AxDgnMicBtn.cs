// Stand-in for the Dragon NaturallySpeaking ActiveX controls (AxDNSTools): a speech engine host
// program that this machine does not have.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DNSTools;

namespace AxDNSTools
{
    /// <summary>
    /// The microphone button, shown as a button that names the state. A click switches the microphone on or off unless it is disabled;
    /// every change of state raises MicStateEvent.
    /// </summary>
    public class AxDgnMicBtn : Button, ISupportInitialize
    {
        private DgnMicStateConstants _micState = DgnMicStateConstants.DGN_MIC_STATE_OFF;
        private bool _registered;

        public event _DDgnMicBtnEvents_MicStateEventHandler MicStateEvent;

        public AxDgnMicBtn()
        {
            Text = "Mic off";
        }

        public AxHost.State OcxState { get; set; }

        public DgnMicStateConstants MicState
        {
            get { return _micState; }
            set
            {
                if (_micState != value)
                {
                    _micState = value;
                    Text = value == DgnMicStateConstants.DGN_MIC_STATE_ON ? "Mic on" : "Mic off";
                    MicStateEvent?.Invoke(this, new _DDgnMicBtnEvents_MicStateEvent());
                }
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Register(DgnRegisterConstants flags)
        {
            _registered = true;
        }

        public void UnRegister()
        {
            _registered = false;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (_registered && MicState != DgnMicStateConstants.DGN_MIC_STATE_DISABLED)
            {
                MicState = MicState == DgnMicStateConstants.DGN_MIC_STATE_ON
                    ? DgnMicStateConstants.DGN_MIC_STATE_OFF
                    : DgnMicStateConstants.DGN_MIC_STATE_ON;
            }
        }
    }
}
