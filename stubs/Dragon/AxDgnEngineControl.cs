// Stand-in for the Dragon NaturallySpeaking ActiveX controls (AxDNSTools): a speech engine host
// program that this machine does not have.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DNSTools;

namespace AxDNSTools
{
    /// <summary>
    /// The engine control: speaker profiles, their topics, engine options and compatibility modules.
    /// The profiles live for the process. The new-speaker dialog enrols the Windows user with one
    /// topic and loads it.
    /// </summary>
    public class AxDgnEngineControl : Control, ISupportInitialize
    {
        private static readonly Dictionary<string, List<string>> _speakerTopics = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<DgnEngineOptionConstants, object> _options = new Dictionary<DgnEngineOptionConstants, object>();
        private readonly Dictionary<KeyValuePair<DgnCompatibilityModuleConstants, int>, bool> _pendingModules = new Dictionary<KeyValuePair<DgnCompatibilityModuleConstants, int>, bool>();
        private readonly Dictionary<KeyValuePair<DgnCompatibilityModuleConstants, int>, bool> _loadedModules = new Dictionary<KeyValuePair<DgnCompatibilityModuleConstants, int>, bool>();
        private bool _registered;

        public event EventHandler SpeakerChanged;
        public event EventHandler SpeakerClosing;
        public event _DDgnEngineControlEvents_DialogClosedEventHandler DialogClosed;

        public AxHost.State OcxState { get; set; }

        public DgnEngineUIConstants EngineUI { get; set; }

        /// <summary>
        /// The loaded speaker, or an empty string when none is loaded.
        /// </summary>
        public string Speaker { get; private set; } = "";

        public IEnumerable Speakers
        {
            get { return new List<string>(_speakerTopics.Keys); }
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

        public void UnRegister(bool closeSpeaker)
        {
            if (closeSpeaker && Speaker != "")
            {
                SpeakerClosing?.Invoke(this, EventArgs.Empty);
                Speaker = "";
            }
            _registered = false;
        }

        public IEnumerable get_Topics(string speaker)
        {
            return new List<string>(_speakerTopics[speaker]);
        }

        /// <summary>
        /// Ignores which dialog is asked for in this stub and reports every one available after
        /// Register, where the real engine control gives each dialog's own status.
        /// </summary>
        public DgnDlgStatusConstants DlgStatusGet(DgnDialogConstants dialog)
        {
            return _registered ? DgnDlgStatusConstants.DGN_DLGSTATUS_AVAILABLE : DgnDlgStatusConstants.DGN_DLGSTATUS_UNAVAILABLE;
        }

        /// <summary>
        /// Shows no window and ignores both arguments in this stub: every dialog acts as the
        /// new-speaker dialog. It resets the Windows user's topics to "General" only and loads that
        /// profile. The real control opens the Dragon dialog that is asked for.
        /// </summary>
        public void DlgShow(DgnDialogConstants dialog, int hWndParent)
        {
            string speaker = Environment.UserName;
            _speakerTopics[speaker] = new List<string> { "General" };
            SpeakerTopicSelect(speaker, "General");
            DialogClosed?.Invoke(this, new _DDgnEngineControlEvents_DialogClosedEvent());
        }

        public void SpeakerTopicSelect(string speaker, string topic)
        {
            if (!_speakerTopics.ContainsKey(speaker) || !_speakerTopics[speaker].Contains(topic))
            {
                throw new ArgumentException(String.Format("No topic {0} for speaker {1}.", topic, speaker));
            }
            Speaker = speaker;
            SpeakerChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SpeakerDelete(string speaker)
        {
            _speakerTopics.Remove(speaker);
        }

        /// <summary>
        /// The stand-in keeps no acoustic data, so there is nothing to write.
        /// </summary>
        public void SpeakerSave()
        {
            if (Speaker == "")
            {
                throw new InvalidOperationException("No speaker is loaded.");
            }
        }

        public void set_CompatibilityModule(DgnCompatibilityModuleConstants module, int hWnd, bool enabled)
        {
            _pendingModules[new KeyValuePair<DgnCompatibilityModuleConstants, int>(module, hWnd)] = enabled;
        }

        public void UnloadCompatibilityModules()
        {
            _loadedModules.Clear();
        }

        public void LoadCompatibilityModules()
        {
            foreach (KeyValuePair<KeyValuePair<DgnCompatibilityModuleConstants, int>, bool> module in _pendingModules)
            {
                _loadedModules[module.Key] = module.Value;
            }
        }

        /// <summary>
        /// An option never set gives null in this stub, where the real engine reports its current
        /// setting.
        /// </summary>
        public object get_Option(DgnEngineOptionConstants option)
        {
            object value;
            return _options.TryGetValue(option, out value) ? value : null;
        }

        public void set_Option(DgnEngineOptionConstants option, object value)
        {
            _options[option] = value;
        }
    }
}
