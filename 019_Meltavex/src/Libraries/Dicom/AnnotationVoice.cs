/*
 * Holds a voice note: recorded audio bytes plus an array of audio positions and a list of mouse
 * positions, the latter kept in the base Points list. Each part has a derived validity flag that
 * is written to XML. The note is valid, and is saved, only when all three parts are present.
 * Deserializing the audio flag sets Complete.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

// ReSharper disable InconsistentNaming
namespace Meltavex.Libraries.Dicom
{
    [XmlType("SerializedAnnotationVoice")]
    public class AnnotationVoice : AnnotationNonGraphic
    {
        #region Private Fields
        private int[] mSynchronizedAudioPositions;
        private byte[] mAudioData;
        #endregion

        #region Public Properties
        [XmlArray("synchronizedMousePositions")]
        public PointF[] SynchronizedMousePositions
        {
            // Setting wraps the array in a new list stored as Points; getting returns a new array
            // built from Points.
            set { Points = new List<PointF>(value); }
            get { return Points.ToArray(); }
        }

        [XmlElement("synchronizedMousePositionsValid")]
        public bool SynchronizedMousePositionsValid
        {
            set { }
            get { return Points != null; }
        }

        [XmlArray("_synchronizedAudioPositions")]
        public int[] SynchronizedAudioPositions
        {
            set { mSynchronizedAudioPositions = value; }
            get { return mSynchronizedAudioPositions; }
        }

        [XmlElement("synchronizedAudioPositionsValid")]
        public bool SynchronizedAudioPositionsValid
        {
            set { }
            get { return mSynchronizedAudioPositions != null; }
        }

        [XmlElement("_audioData")]
        public byte[] AudioData
        {
            set { mAudioData = value; }
            get { return mAudioData; }
        }

        [XmlElement("audioDataValid")]
        public bool AudioDataValid
        {
            // The incoming value is not stored; it sets Complete, while the getter still reports
            // whether audio bytes exist.
            set { Complete = value; }
            get { return mAudioData != null; }
        }

        #endregion
        
        #region Protected Functions

        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (IsValid())
            {
                // Stored as a single point at the origin; the audio data is not passed to the
                // annotation store here.
                annotationStore.StorePointGraphic(new PointF(0, 0));
            }
        }

        #endregion

        #region Overrides

        public override bool IsValid()
        {
            return (SynchronizedAudioPositionsValid && SynchronizedMousePositionsValid && AudioDataValid);
        }

        protected override Annotation CreateClone()
        {
            AnnotationVoice annotation = new AnnotationVoice();
            // The clone shares the same audio and position arrays rather than copies of them.
            annotation.mSynchronizedAudioPositions = mSynchronizedAudioPositions;
            annotation.mAudioData = mAudioData;
            return annotation;
        }
        #endregion

    }
}
