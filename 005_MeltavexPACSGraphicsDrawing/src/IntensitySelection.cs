/*
 * Keeps a state table with one byte per intensity step, marking each step normal, selected or
 * hidden, and uploads it as a one-row texture so the image can be highlighted or filtered by pixel
 * value. Public operations wrap an IntensityEvent and pass it to DoIntensityEvent, which edits the
 * table and records the event in a history. Restore, Remove and Deselect empty that history.
 * DynamicSensitivityChange edits the newest range event, replays the history over a deselected
 * table and rebuilds the texture. The other operations only change the table, so LoadTexture must
 * be called afterwards to upload it and fire the ChangeSignal.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Represents parts of the image that can be "time-sliced" 
    /// through via an intensity parameter.
    /// Uses a texture that is up to 2^16 pixels 
    /// by 1 pixel, where the index is equivalent to the intensity and the pixel value 
    /// represents whether or not the intensity is selected.
    /// Supports 3 states: Normal, Selected, and Removed.
    /// </summary>
    public class IntensitySelection : DisposableBase, IChangeSignalOwner
    {
        // Intensity histogram that contains the values 0, 1, 2 to represent normal, selected, removed
        private byte[] _intensityArray;
        private ITexture2D _texture;
        bool _selected;
        bool _removed;
        private ChangeSignal _changeSignal;
        private List<IntensityEvent> _eventList = new List<IntensityEvent>();
        private int _sensitivity = 5;
        private PixelInfo _pixelInfo;
        private IGraphicsProvider _gfxProvider;

        private const byte NORMAL = 0;
        private const byte SELECTED = 1;
        private const byte HIDDEN = 2;

        public IntensitySelection(IGraphicsProvider gfxProvider, PixelInfo pixelInfo)
        {
            _gfxProvider = gfxProvider;
            
            _pixelInfo = pixelInfo;
            _changeSignal = new ChangeSignal(this);
            // One entry per intensity step, capped by the widest texture the provider supports and
            // by 65535.
            _intensityArray = new byte[Math.Min(gfxProvider.GraphicsCaps.MaxWidth, short.MaxValue * 2 + 1)];
            // Restore fills the table with NORMAL and leaves the history empty. The texture stays
            // null until LoadTexture runs.
            Restore();
        }

        protected override void DisposeManaged()
        {
            if (_texture != null)
            {
                _texture.Dispose();
                _texture = null;
            }
            base.DisposeManaged();
        }

        /// <summary>
        /// If false, the hounsfield graph can be culled.
        /// </summary>
        public bool IsUsed
        {
            get
            {
                // True once any selection or removal is in effect; only Restore clears both flags.
                return _selected || _removed;
            }
        }

        public ITexture2D SelectionMapTexture
        {
            get { return _texture; }
        }

        public int Sensitivity
        {
            get
            {
                return _sensitivity;
            }
            set
            {
                _sensitivity = value;
            }
        }

        public ChangeSignal ChangeSignal
        {
            get
            {
                return _changeSignal;
            }
        }

        public void Invert()
        {
            DoIntensityEvent(new IntensityEvent(IntensityOp.Invert), true);
        }

        public void Restore()
        {
            DoIntensityEvent(new IntensityEvent(IntensityOp.Restore), true);
        }

        public void Remove()
        {
            DoIntensityEvent(new IntensityEvent(IntensityOp.Remove), true);
        }

        public void SelectRange(float intensity)
        {
            DoIntensityEvent(new IntensityEvent(IntensityOp.SelectRange, intensity, _sensitivity), true);
        }

        public void SelectRange(string tissueName)
        {
            int min, max;
            HounsfieldUnits.GetHounsfieldRange(tissueName, out min, out max);
            // The tissue's HU bounds are mapped to [0..1] and selected as a centred band. Without
            // PixelInfo both bounds become 1, which gives a zero-width band.
            SelectRange(HoundsfieldToFloat(min), HoundsfieldToFloat(max));
        }

        public void SelectRange(float lowIntensity, float highIntensity)
        {
            int minIndex = (int)Math.Round(lowIntensity * _intensityArray.Length);
            int maxIndex = (int)Math.Round(highIntensity * _intensityArray.Length);
            // The band is expressed as a midpoint plus a half-width in table entries. Example with
            // 1000 entries, 0.25 and 0.75: the indices are 250 and 750, the half-width is 250 and
            // the centre index is 500, so entries 250 to 749 are selected. A high value below the
            // low one gives a negative half-width and selects nothing.
            DoIntensityEvent(new IntensityEvent(IntensityOp.SelectRange, (lowIntensity + highIntensity) / 2, (maxIndex - minIndex) / 2), true);
        }

        public void DeselectRange(float intensity)
        {
            DoIntensityEvent(new IntensityEvent(IntensityOp.DeselectRange, intensity, _sensitivity), true);
        }

        public void DeselectAll()
        {
            DoIntensityEvent(new IntensityEvent(IntensityOp.Deselect), true);
        }

        /// <summary>
        /// Executes an intensity operation
        /// </summary>
        /// <param name="ievent"></param>
        private void DoIntensityEvent(IntensityEvent ievent, bool addToList)
        {
            if (addToList)
            {
                // The event is added before the check, so a reset operation is cleared along with
                // everything before it. The history therefore holds only events since the last
                // Restore, Remove or Deselect, and ReplayEvents rebuilds from exactly that point.
                _eventList.Add(ievent);
                if (ievent.Op == IntensityOp.Restore ||
                    ievent.Op == IntensityOp.Remove ||
                    ievent.Op == IntensityOp.Deselect)
                {
                    _eventList.Clear();
                }
            }

            // The index is truncated and the band is clamped to the table. Example: with 65535
            // entries, intensity 0.5 and sensitivity 5, the index is 32767 and entries 32762 to
            // 32771 are affected. Whole-table operations carry intensity 0 and sensitivity 0, and
            // they ignore these bounds.
            int intensityIndex = (int)(ievent.Intensity * _intensityArray.Length);
            int lowIndex = Math.Max(0, intensityIndex - ievent.Sensitivity);
            int highIndex = Math.Min(_intensityArray.Length, intensityIndex + ievent.Sensitivity);

            switch (ievent.Op)
            {
                // Only SELECTED entries revert; HIDDEN entries survive a deselect.
                case IntensityOp.Deselect:
                    _selected = false;
                    for (int i = 0; i < _intensityArray.Length; ++i)
                    {
                        if (_intensityArray[i] == SELECTED)
                            _intensityArray[i] = NORMAL;
                    }
                    break;
                case IntensityOp.DeselectRange:
                    for (int i = lowIndex; i < highIndex; ++i)
                    {
                        if (_intensityArray[i] == SELECTED)
                            _intensityArray[i] = NORMAL;
                    }
                    break;
                case IntensityOp.Invert:
					// _selected is recomputed here and ends true only if at least one NORMAL entry
					// became SELECTED. HIDDEN entries are left untouched.
					_selected = false;
                    for (int i = 0; i < _intensityArray.Length; ++i)
                    {
                        if (_intensityArray[i] == SELECTED)
                            _intensityArray[i] = NORMAL;
                        else if (_intensityArray[i] == NORMAL)
						{
							_selected = true;
                            _intensityArray[i] = SELECTED;
						}
                    }
                    break;
                case IntensityOp.Remove:
                    // Selected entries become HIDDEN. Within this class, only Restore returns them
                    // to NORMAL.
                    _removed = true;
                    for (int i = 0; i < _intensityArray.Length; ++i)
                    {
                        if (_intensityArray[i] == SELECTED)
                            _intensityArray[i] = HIDDEN;
                    }
                    break;
                case IntensityOp.Restore:
                    _removed = false;
                    _selected = false;
                    for (int i = 0; i < _intensityArray.Length; ++i)
                    {
                        _intensityArray[i] = NORMAL;
                    }
                    break;
                case IntensityOp.SelectRange:
                    // _selected is set even when the band is empty or every entry in it is already
                    // SELECTED or HIDDEN.
                    _selected = true;
                    for (int i = lowIndex; i < highIndex; ++i)
                    {
                        if (_intensityArray[i] == NORMAL)
                            _intensityArray[i] = SELECTED;
                    }
                    break;
            }
        }

        /// <summary>
        /// Walks the history from the newest event and changes the sensitivity of only the most
        /// recent SelectRange or DeselectRange, then replays the history and reuploads the texture.
        /// With no range event in the history, only the stored default changes and no texture is
        /// built.
        /// </summary>
        public void DynamicSensitivityChange(int newSensitivity, IGraphicsProvider gfxProvider)
        {
            _sensitivity = newSensitivity;
            for (int i = _eventList.Count - 1; i >= 0; --i)
            {
                var ievent = _eventList[i];
                if (ievent.Op == IntensityOp.SelectRange || ievent.Op == IntensityOp.DeselectRange)
                {
                    // IntensityEvent is a class, so this edits the instance held in the history,
                    // and the replay below sees the new value.
                    ievent.Sensitivity = newSensitivity;
                    ReplayEvents();
                    LoadTexture(true);
                    return;
                }
            }
        }

        private void ReplayEvents()
        {
            // Clears earlier selections without touching HIDDEN entries, so the replay rebuilds
            // only the selections made since the last reset.
            DoIntensityEvent(new IntensityEvent(IntensityOp.Deselect), false);

            foreach (var ievent in _eventList)
            {
                DoIntensityEvent(ievent, false);
            }
        }

        public void LoadTexture()
        {
            LoadTexture(true);
        }

        // This is a relatively slow function of building the texture.  Should be used with care and cached
        // until the end user is done configuring the parameters.
        private void LoadTexture(bool rapid)
        {
            // The previous texture is disposed before the new one is created, so a reference
            // obtained from SelectionMapTexture must not be kept across this call.
            if(_texture != null) _texture.Dispose();

            int w = _intensityArray.Length;
            // A w × 1 single-byte texture whose texel values are the raw 0, 1 and 2 states.
            _texture = _gfxProvider.CreateSingleTexture2D(new PixelRegion(w, 1, PixelType.UnsignedByte), 1);
            var stream = new PixelStream(new MemoryStream(_intensityArray), w, 1, PixelType.UnsignedByte);
            stream.Fill(_texture.LockForWriting());
            _texture.UnlockAll();
            // Listeners are notified only after the texture is unlocked.
            _changeSignal.Fire(null, rapid);
        }

        /// <summary>
        /// Converts houndsfield units to floating point intensity [0..1], taking into account the sign shift.
        /// </summary>
        private float HoundsfieldToFloat(int h)
        {
            // Without pixel info every HU value maps to 1, the top of the table.
            if (_pixelInfo == null)
                return 1;
            return HounsfieldUnits.HounsfieldToFloat(h, _pixelInfo.SignShifted, _pixelInfo.RescaleSlope, _pixelInfo.RescaleIntercept);
        }

        public DrawStage DrawStage
        {
            get { return Meltavex.PACS.Graphics.DrawStage.Stage2_Image; }
        }

        public DrawType DrawType
        {
            get { return PACS.Graphics.DrawType.Image; }
        }
    }


    /// <summary>
    /// An entry in the selection history. Sensitivity is settable so that DynamicSensitivityChange
    /// can rewrite it in place.
    /// </summary>
    internal class IntensityEvent
    {
        public float Intensity { get; set; }
        public int Sensitivity { get; set; }
        public IntensityOp Op { get; set; }

        public IntensityEvent(IntensityOp op, float intensity, int sensitivity)
        {
            Op = op;
            Intensity = intensity;
            Sensitivity = sensitivity;
        }

        public IntensityEvent(IntensityOp op)
        {
            Op = op;
            Intensity = 0f;
            Sensitivity = 0;
        }
    }
}
