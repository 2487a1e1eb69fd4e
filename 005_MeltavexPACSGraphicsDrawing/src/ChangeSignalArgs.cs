/*
 * Holds read-only event data that ChangeSignal passes to Fired handlers. The short constructor
 * sets the container, owner, FirstTime and Rapid flags. The long constructor calls the short one
 * and adds draw stage, draw type and, when a PixelInfo is given, its presentation id and trigger
 * time. Without a PixelInfo, PresentationId stays null and TriggerTime stays zero, and args built
 * with the short constructor also keep the default DrawStage and DrawType.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class ChangeSignalArgs : EventArgs
    {
        private IDrawingContainer _drawingContainer;
        private IChangeSignalOwner _owner;
        private bool _firstTime;
        private bool _rapid;
        private DrawStage _drawStage;
        private DrawType _drawType;
        private string _presentationId;
        private Decimal _triggerTime;

        public ChangeSignalArgs(
          IDrawingContainer drawingContainer,
          IChangeSignalOwner owner,
          bool firstTime,
          bool rapid)
        {
            this._drawingContainer = drawingContainer;
            this._owner = owner;
            this._firstTime = firstTime;
            this._rapid = rapid;
        }

        public ChangeSignalArgs(
          IDrawingContainer drawingContainer,
          IChangeSignalOwner owner,
          bool firstTime,
          bool rapid,
          DrawStage drawStage,
          DrawType drawType,
          PixelInfo pixelInfo)
          : this(drawingContainer, owner, firstTime, rapid)
        {
            this._drawStage = drawStage;
            this._drawType = drawType;
            // A null pixelInfo is allowed and simply leaves both pixel fields at their defaults.
            if (pixelInfo == null)
                return;
            this._presentationId = pixelInfo.PresentationId;
            this._triggerTime = pixelInfo.TriggerTime;
        }

        public IDrawingContainer DrawingContainer => this._drawingContainer;

        public IChangeSignalOwner Owner => this._owner;

        public bool FirstTime => this._firstTime;

        public bool Rapid => this._rapid;

        public DrawStage DrawStage => this._drawStage;

        public DrawType DrawType => this._drawType;

        public string PresentationId => this._presentationId;

        public Decimal TriggerTime => this._triggerTime;
    }
}
