/*
 * Wraps an ImageSetSelectorDefinition with no properties of its own. Its initialize and
 * deinitialize hooks are empty, so construction and disposal do only what the ViewModel base does.
 */
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol {
    internal class ImageSetSelectorDefinitionViewModel : ViewModel<ImageSetSelectorDefinition> {
        public ImageSetSelectorDefinitionViewModel(ImageSetSelectorDefinition model)
            : base(model) {
            InitializeModel();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                DeinitializeModel();
            }
            base.Dispose(disposing);
        }

        private void InitializeModel() {

        }

        private void DeinitializeModel() {

        }
    }
}
