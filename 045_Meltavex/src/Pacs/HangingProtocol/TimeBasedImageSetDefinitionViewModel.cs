/*
 * Exposes a time-based image set's number, label, selector category, relative time, time units and
 * abstract prior value as properties. Each property writes straight through to the wrapped model
 * and raises PropertyChanged only when the new value differs. Its initialize and deinitialize
 * hooks are empty, so it keeps no state beyond the model held by the ViewModel base.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.HangingProtocol {
    internal class TimeBasedImageSetDefinitionViewModel : ViewModel<TimeBasedImageSetDefinition> {
        public TimeBasedImageSetDefinitionViewModel(TimeBasedImageSetDefinition model)
            : base(model) {
            InitializeModel();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                DeinitializeModel();
            }
            base.Dispose(disposing);
        }

        public uint ImageSetNumber {
            get { return Model.ImageSetNumber; }
            set {
                if (value != Model.ImageSetNumber) {
                    Model.ImageSetNumber = value;
                    OnPropertyChanged("ImageSetNumber");
                }
            }
        }

        /// <summary>
        /// String != compares text, so assigning a string equal to the current label changes
        /// nothing and raises no event.
        /// </summary>
        public string ImageSetLabel {
            get { return Model.ImageSetLabel; }
            set {
                if (value != Model.ImageSetLabel) {
                    Model.ImageSetLabel = value;
                    OnPropertyChanged("ImageSetLabel");
                }
            }
        }

        public ImageSetSelectorCategory SelectorCategory {
            get { return Model.SelectorCategory; }
            set {
                if (value != Model.SelectorCategory) {
                    Model.SelectorCategory = value;
                    OnPropertyChanged("SelectorCategory");
                }
            }
        }

        /// <summary>
        /// Change detection here uses the != operator on ObjectPair, so it depends on how that type
        /// defines equality.
        /// </summary>
        public ObjectPair<int, int> RelativeTime {
            get { return Model.RelativeTime; }
            set {
                if (value != Model.RelativeTime) {
                    Model.RelativeTime = value;
                    OnPropertyChanged("RelativeTime");
                }
            }
        }

        public RelativeTimeUnits RelativeTimeUnits {
            get { return Model.RelativeTimeUnits; }
            set {
                if (value != Model.RelativeTimeUnits) {
                    Model.RelativeTimeUnits = value;
                    OnPropertyChanged("RelativeTimeUnits");
                }
            }
        }

        public ObjectPair<int, int> AbstractPriorValue {
            get { return Model.AbstractPriorValue; }
            set {
                if (value != Model.AbstractPriorValue) {
                    Model.AbstractPriorValue = value;
                    OnPropertyChanged("AbstractPriorValue");
                }
            }
        }

        /// <summary>
        /// Left empty, so construction adds nothing beyond storing the model in the base class.
        /// </summary>
        private void InitializeModel() {

        }

        private void DeinitializeModel() {

        }
    }
}
