/*
 * Exposes a graphic annotation item as a layer name stored as a coded string, plus three sequences
 * of referenced images, text objects and graphic objects. Each sequence getter adds an SQ element
 * when none exists. It then builds a SequenceIOD over that element once and keeps it in a field,
 * so repeated reads share one wrapper for the life of the object.
 */
using System;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{
	public class GraphicAnnotationIOD : IODLegacy
	{
		private SequenceIOD<ImageSOPInstanceReferenceMacroIOD> _referencedImageSequence;
		private SequenceIOD<TextObjectIOD> _textObjectSequence;
		private SequenceIOD<GraphicObjectIOD> _graphicObjectSequence;

		public GraphicAnnotationIOD()
			: base()
		{
		}

		public GraphicAnnotationIOD(ElementList list)
			: base(list)
		{
		}

		public SequenceIOD<ImageSOPInstanceReferenceMacroIOD> ReferencedImageSequence
		{
			get
			{
				if (!Exists(VrDictionary.Tags.ReferencedImageSequence))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.ReferencedImageSequence, VR.SQ));
				}

				if (_referencedImageSequence == null)
				{
					_referencedImageSequence = new SequenceIOD<ImageSOPInstanceReferenceMacroIOD>(BaseElementList.Get(VrDictionary.Tags.ReferencedImageSequence), 0);
				}
				return _referencedImageSequence;
			}
		}

		public string GraphicLayer
		{
			get
			{
				return GetString(VrDictionary.Tags.GraphicLayer);
			}
			set
			{
				if (value == null)
				{
					// A null layer throws before SetString runs, so the stored value is left
					// unchanged.
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.GraphicLayer, VR.CS, value);
			}
		}

		public SequenceIOD<TextObjectIOD> TextObjectSequence
		{
			get
			{
				if (!Exists(VrDictionary.Tags.TextObjectSequence))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.TextObjectSequence, VR.SQ));
				}
				// The wrapper is built only on the first access, over the element that Get returns
				// at that moment; later reads reuse it.
				if (_textObjectSequence == null)
					_textObjectSequence = new SequenceIOD<TextObjectIOD>(BaseElementList.Get(VrDictionary.Tags.TextObjectSequence), 0);
				return _textObjectSequence;
			}
		}

		public SequenceIOD<GraphicObjectIOD> GraphicObjectSequence
		{
			get
			{
				if (!Exists(VrDictionary.Tags.GraphicObjectSequence))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.GraphicObjectSequence, VR.SQ));
				}
				if (_graphicObjectSequence == null)
					_graphicObjectSequence = new SequenceIOD<GraphicObjectIOD>(BaseElementList.Get(VrDictionary.Tags.GraphicObjectSequence), 0);
				return _graphicObjectSequence;
			}
		}
	}
}
