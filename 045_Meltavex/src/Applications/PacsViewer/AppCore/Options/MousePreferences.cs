/*
 * Holds mouse bindings: a hashtable from wheel-slot ints to wheel modes, plus arrays of click and
 * drag modes sized to match DicomImageControl's static ClickModes and DragModes arrays.
 * Construction writes default click modes into that static array, then copies both static arrays
 * into the instance. The click and drag setters write to the instance and to the static arrays, so
 * the static copy follows the latest change. The three map properties expose these bindings as
 * slot/mode int pairs for storage, and setting them applies the pairs again.
 */
namespace Meltavex.Applications.PacsViewer.AppCore.Options {
    using MouseWheelSlot = Meltavex.Applications.PacsViewer.DicomViewer.MouseWheelProperties.MouseWheelSlot;
    using MouseWheelMode = Meltavex.Applications.PacsViewer.DicomViewer.MouseWheelProperties.MouseWheelMode;
    using ClickMode = Meltavex.Libraries.DicomControls.DicomImageControl.ClickMode;
    using DragMode = Meltavex.Libraries.DicomControls.DicomImageControl.DragMode;
    using ClickSlot = Meltavex.Libraries.DicomControls.DicomImageControl.ClickSlot;
    using DragSlot = Meltavex.Libraries.DicomControls.DicomImageControl.DragSlot;
    using Meltavex.Libraries.DicomControls;
    using System.Collections;

    public class MousePreferences : PreferencesBase {

        public MouseWheelSlot SelectedToolWheelSlot;
        /// <summary>
        /// Keys are always boxed ints cast from the slot. Because a boxed enum key would not equal
        /// a boxed int key, every access casts to int first.
        /// </summary>
        private System.Collections.Hashtable _mouseWheelMap = new System.Collections.Hashtable(50, 1f);
        /// <summary>
        /// Sized once from the static array's length and never resized afterwards.
        /// </summary>
        private ClickMode[] _mouseClickModes = new ClickMode[DicomImageControl.ClickModes.Length];
        private DragMode[] _mouseDragModes = new DragMode[DicomImageControl.DragModes.Length];
        public DragSlot SelectedToolDragSlot = DragSlot.PAN;
        public ClickSlot SelectedToolClickSlot = ClickSlot.ZOOM;

        public MousePreferences() {
            InitDefaultValues();
        }

        public MousePreferences(bool fireChangedEvent)
            : base(fireChangedEvent) {
            InitDefaultValues();
        }

        public override void CopyFields(PreferencesBase otherPrefs) {
            base.CopyFields(otherPrefs);
            MousePreferences otherMousePrefs = (MousePreferences)otherPrefs;
            // Clone is shallow, but the entries are boxed value types, so the copy can change
            // independently of the other instance.
            _mouseWheelMap = (System.Collections.Hashtable)otherMousePrefs._mouseWheelMap.Clone();
            this.SelectedToolClickSlot = otherMousePrefs.SelectedToolClickSlot;
            this.SelectedToolDragSlot = otherMousePrefs.SelectedToolDragSlot;
            this.SelectedToolWheelSlot = otherMousePrefs.SelectedToolWheelSlot;
            // These array copies do not write through to DicomImageControl's static arrays the way
            // SetClickMode and SetDragMode do.
            for (int x = 0; x < otherMousePrefs._mouseClickModes.Length; x++) {
                this._mouseClickModes[x] = otherMousePrefs._mouseClickModes[x];
            }
            for (int x = 0; x < otherMousePrefs._mouseDragModes.Length; x++) {
                this._mouseDragModes[x] = otherMousePrefs._mouseDragModes[x];
            }
        }

        public MouseWheelMode GetWheelMode(MouseWheelSlot slot) {
            // A slot that was never mapped reads as NONE instead of failing.
            object mode = _mouseWheelMap[(int)slot];
            if (mode == null) {
                return MouseWheelMode.NONE;
            } else {
                return (MouseWheelMode)(int)mode;
            }
        }

        public void SetWheelMode(MouseWheelSlot slot, MouseWheelMode mode) {
            // The key is cast to int to match the keys written by InitDefaultValues and
            // MouseWheelMap.
            _mouseWheelMap[(int)slot] = mode;
        }

        /// <summary>
        /// Gets the number of click modes
        /// </summary>
        public int GetNumClickModes() {
            return _mouseClickModes.Length;
        }
        /// <summary>
        /// Gets the click mode for the specified slot
        /// </summary>
        public ClickMode GetClickMode(ClickSlot slot) {
            // The slot's numeric value indexes the array, so a value beyond the array's length
            // throws.
            return _mouseClickModes[(int)slot];
        }

        /// <summary>
        /// Sets the click mode for the specified slot
        /// </summary>
        public void SetClickMode(ClickSlot slot, ClickMode mode) {
            _mouseClickModes[(int)slot] = mode;
            // Also updates the shared static array, so code reading DicomImageControl.ClickModes
            // sees the change.
            DicomImageControl.ClickModes[(int)slot] = mode;
        }

        /// <summary>
        /// Gets the number of drag modes
        /// </summary>
        public int GetNumDragModes() {
            return _mouseDragModes.Length;
        }

        /// <summary>
        /// Gets the drag mode for the specified slot
        /// </summary>
        public DragMode GetDragMode(DragSlot slot) {
            return _mouseDragModes[(int)slot];
        }

        /// <summary>
        /// Sets the drag mode for the specified slot
        /// </summary>
        public void SetDragMode(DragSlot slot, DragMode mode) {
            _mouseDragModes[(int)slot] = mode;
            DicomImageControl.DragModes[(int)slot] = mode;
        }

        public MouseOperation[] MouseWheelMap {
            get {
                IDictionaryEnumerator e = _mouseWheelMap.GetEnumerator();
                // Sized from the current entry count, so each stored slot yields exactly one pair,
                // in hashtable order.
                MouseOperation[] vals = new MouseOperation[_mouseWheelMap.Count];
                int x = 0;
                while (e.MoveNext()) {
                    vals[x] = new MouseOperation((int)e.Key, (int)e.Value);
                    x++;
                }
                return vals;
            }
            set {

                // Merges rather than replaces: slots absent from the input keep their current
                // values, including the constructor defaults.
                foreach (MouseOperation mo in value) {
                    _mouseWheelMap[mo.Slot] = mo.Mode;
                }
            }
        }

        public MouseOperation[] MouseClickMap {
            get {
                MouseOperation[] vals = new MouseOperation[_mouseClickModes.Length];
                for (int x = 0; x < _mouseClickModes.Length; x++) {
                    vals[x] = new MouseOperation((int)x, (int)_mouseClickModes[x]);
                }
                return vals;
            }
            set {
                // Routing through SetClickMode keeps the static array in step with the loaded
                // values.
                for (int x = 0; x < value.Length; x++) {
                    this.SetClickMode((ClickSlot)value[x].Slot, (ClickMode)value[x].Mode);
                }
            }
        }

        public MouseOperation[] MouseDragMap {
            get {
                MouseOperation[] vals = new MouseOperation[_mouseDragModes.Length];
                for (int x = 0; x < _mouseDragModes.Length; x++) {
                    vals[x] = new MouseOperation((int)x, (int)_mouseDragModes[x]);
                }
                return vals;
            }
            set {

                for (int x = 0; x < value.Length; x++) {
                    this.SetDragMode((DragSlot)value[x].Slot, (DragMode)value[x].Mode);
                }
                // Set after every drag entry is applied, even when the input array is empty.
                DicomImageControl.DragModesInitialized = true;
            }
        }

        private void InitDefaultValues() {
            // Eight wheel slots receive default modes; any other slot reads as NONE through
            // GetWheelMode.
            _mouseWheelMap[(int)MouseWheelSlot.SCALE_AND_LEVEL] = (int)MouseWheelMode.WINDOW_LEVEL;
            _mouseWheelMap[(int)MouseWheelSlot.ZOOM] = (int)MouseWheelMode.ZOOM;
            _mouseWheelMap[(int)MouseWheelSlot.CONTRAST] = (int)MouseWheelMode.WINDOW_LEVEL_WIDTH;
            _mouseWheelMap[(int)MouseWheelSlot.SLICE] = (int)MouseWheelMode.SLICE;
            _mouseWheelMap[(int)MouseWheelSlot.SERIES] = (int)MouseWheelMode.SERIES;
            _mouseWheelMap[(int)MouseWheelSlot.ROTATE] = (int)MouseWheelMode.ROTATE;
            _mouseWheelMap[(int)MouseWheelSlot.MIP_THICKNESS] = (int)MouseWheelMode.THICKNESS;
            _mouseWheelMap[(int)MouseWheelSlot.MIP_ROTATE] = (int)MouseWheelMode.MIP_ROTATE;

            // Constructing any instance overwrites these four static slots, replacing earlier
            // SetClickMode values for them. Drag modes get no defaults here, so the instance
            // copies whatever the static DragModes array already holds.
            DicomImageControl.ClickModes[(int)ClickSlot.CENTER_CLICK] = ClickMode.PLAY;
            DicomImageControl.ClickModes[(int)ClickSlot.NONE] = ClickMode.SHUTTER_CIRCLE;
            DicomImageControl.ClickModes[(int)ClickSlot.PAN] = ClickMode.PAN;
            DicomImageControl.ClickModes[(int)ClickSlot.ZOOM] = ClickMode.ZOOM;

            // The copy runs after the defaults so the instance starts with them. For example, the
            // CENTER_CLICK slot reads back PLAY.
            for (int x = 0; x < DicomImageControl.ClickModes.Length; x++) {
                _mouseClickModes[x] = DicomImageControl.ClickModes[x];
            }
            for (int x = 0; x < DicomImageControl.DragModes.Length; x++) {
                _mouseDragModes[x] = DicomImageControl.DragModes[x];
            }
        }

        /// <summary>
        /// Carries a slot and a mode as plain ints, so wheel, click and drag bindings share one
        /// shape in the three map properties.
        /// </summary>
        public class MouseOperation {
            public int Slot = 0;
            public int Mode = 0;
            public MouseOperation() { }
            public MouseOperation(int slot, int mode) {
                this.Slot = slot;
                this.Mode = mode;
            }
        }
    }
}
