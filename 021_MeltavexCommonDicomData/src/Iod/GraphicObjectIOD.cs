/*
 * Maps one graphic object's element list to typed properties: units, dimensions, point count,
 * point data, graphic type and fill flag. Coded strings are compared without regard to case when
 * read and are written in upper case. Both constructors set the dimension count. An object wrapped
 * around an existing list therefore has its stored dimensions replaced with 2.
 */
using System;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{
	public class GraphicObjectIOD : IODLegacy
	{
		public GraphicObjectIOD()
			: base()
		{
			GraphicDimensions = 2;
		}

		public GraphicObjectIOD(ElementList list)
			: base(list)
		{
			GraphicDimensions = 2;
		}

		public AnnotationUnits GraphicAnnotationUnits
		{
			get
			{
				// Only "DISPLAY", in any case, maps to Display; any other stored string reads as
				// Pixel.
				if (string.Compare(GetString(VrDictionary.Tags.GraphicAnnotationUnits), "DISPLAY", true) == 0)
				{
					return AnnotationUnits.Display;
				}
				else
				{
					return AnnotationUnits.Pixel;
				}
			}
			set
			{
				switch (value)
				{
					case AnnotationUnits.Pixel:
						{
							SetString(VrDictionary.Tags.GraphicAnnotationUnits, VR.CS, "PIXEL");
							break;
						}
					case AnnotationUnits.Display:
						{
							SetString(VrDictionary.Tags.GraphicAnnotationUnits, VR.CS, "DISPLAY");
							break;
						}
					default:
						{
							throw new ArgumentException("undefined setting for annotation units");
						}
				}
			}
		}

		public int GraphicDimensions
		{
			get
			{
				return GetUShort(VrDictionary.Tags.GraphicDimensions);
			}
			// The assigned value is ignored and 2 is always written. The setter is private, so
			// only the constructors reach it.
			private set
			{
				SetUShort(VrDictionary.Tags.GraphicDimensions, 2);
			}
		}

		public int NumberOfGraphicPoints
		{
			get
			{
				return GetUShort(VrDictionary.Tags.NumberOfGraphicPoints);
			}
			set
			{
				// Zero and negative counts throw. There is no upper bound here, and the count is
				// not checked against the points in GraphicData.
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException();
				}
				SetUShort(VrDictionary.Tags.NumberOfGraphicPoints, value);
			}
		}

		public PointFList GraphicData
		{
			get
			{
				// Adds an FL element when absent, so reading GraphicData on a new object creates
				// the element; a new PointFList wraps it on each read.
				if (!BaseElementList.Exists(VrDictionary.Tags.GraphicData))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.GraphicData, VR.FL));
				}
				return new PointFList(BaseElementList.Get(VrDictionary.Tags.GraphicData));
			}
		}

		public GraphicType TypeOfGraphic
		{
			get
			{
				string graphicType = GetString(VrDictionary.Tags.GraphicType);
				if (string.Compare(graphicType, "POINT", true) == 0)
				{
					return GraphicType.Point;
				}
				else if (string.Compare(graphicType, "POLYLINE", true) == 0)
				{
					return GraphicType.Polyline;
				}
				else if (string.Compare(graphicType, "INTERPOLATED", true) == 0)
				{
					return GraphicType.Interpolated;
				}
				else if (string.Compare(graphicType, "CIRCLE", true) == 0)
				{
					return GraphicType.Circle;
				}
				else if (string.Compare(graphicType, "ELLIPSE", true) == 0)
				{
					return GraphicType.Ellipse;
				}
				else
				{
					// Unlike the units and fill getters, this getter has no fallback: a stored
					// string outside the five codes throws ArgumentException.
					throw new ArgumentException("invalid graphic type in file.  see DICOM Part 3, C.10.5");
				}
			}
			set
			{
				switch (value)
				{
					case GraphicType.Point:
						{
							SetString(VrDictionary.Tags.GraphicType, VR.CS, "POINT");
							break;
						}
					case GraphicType.Polyline:
						{
							SetString(VrDictionary.Tags.GraphicType, VR.CS, "POLYLINE");
							break;
						}
					case GraphicType.Interpolated:
						{
							SetString(VrDictionary.Tags.GraphicType, VR.CS, "INTERPOLATED");
							break;
						}
					case GraphicType.Circle:
						{
							SetString(VrDictionary.Tags.GraphicType, VR.CS, "CIRCLE");
							break;
						}
					case GraphicType.Ellipse:
						{
							SetString(VrDictionary.Tags.GraphicType, VR.CS, "ELLIPSE");
							break;
						}
					// Only values outside the five named enum members reach this branch.
					default:
						{
							throw new ArgumentException("undefined setting for graphic type");
						}
				}
			}
		}

		public bool GraphicFilled
		{
			get
			{
				// Returns true only for "Y" in either case; "N" and any other value read as false.
				if (string.Compare(GetString(VrDictionary.Tags.GraphicFilled), "Y", true) == 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					SetString(VrDictionary.Tags.GraphicFilled, VR.CS, "Y");
				}
				else
				{
					SetString(VrDictionary.Tags.GraphicFilled, VR.CS, "N");
				}
			}
		}
	}
}
