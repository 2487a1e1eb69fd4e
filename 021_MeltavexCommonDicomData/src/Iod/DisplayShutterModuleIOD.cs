using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Encapsulates the functionality of a Display_Shutter_Module defined by
	/// the DICOM standard
	/// </summary>
	public sealed class DisplayShutterModuleIOD : IODLegacy
	{
		#region Constructors

		/// <summary>
		/// Creates new DisplayShutterModuleIOD wrapping a new ElementList
		/// </summary>
		public DisplayShutterModuleIOD() : base() { }

		/// <summary>
		/// Creates new DisplayShutterModuleIOD wrapping an existing ElementList
		/// </summary>
		/// <param name="el"></param>
		public DisplayShutterModuleIOD(ElementList el) : base(el) { }

		#endregion

		#region Properites

		/// <summary>
		/// This property gets or sets the ShutterShape
		/// </summary>
		public StringList ShutterShape
		{
			get
			{
				// Reading adds an empty CS element when missing, so the returned list always wraps
				// a live element.
				if (!elist.Exists(VrDictionary.Tags.ShutterShape))
				{
					elist.Add(new Element(VrDictionary.Tags.ShutterShape, VR.CS));
				}
				return new StringList(elist.Get(VrDictionary.Tags.ShutterShape));
			}
		}

		/// <summary>
		/// This property gets or sets the ShutterLeftVerticalEdge
		/// </summary>
		public int ShutterLeftVerticalEdge
		{
			get
			{
				return GetInteger(VrDictionary.Tags.ShutterLeftVerticalEdge);
			}
			set
			{
				SetInteger(VrDictionary.Tags.ShutterLeftVerticalEdge, value);
			}
		}

		/// <summary>
		/// This property gets or sets the ShutterRightVerticalEdge
		/// </summary>
		public int ShutterRightVerticalEdge
		{
			get
			{
				return GetInteger(VrDictionary.Tags.ShutterRightVerticalEdge);
			}
			set
			{
				SetInteger(VrDictionary.Tags.ShutterRightVerticalEdge, value);
			}
		}

		/// <summary>
		/// This property gets or sets the ShutterUpperHorizontalEdge
		/// </summary>
		public int ShutterUpperHorizontalEdge
		{
			get
			{
				return GetInteger(VrDictionary.Tags.ShutterUpperHorizontalEdge);
			}
			set
			{
				SetInteger(VrDictionary.Tags.ShutterUpperHorizontalEdge, value);
			}
		}

		/// <summary>
		/// This property gets or sets the ShutterLowerHorizontalEdge
		/// </summary>
		public int ShutterLowerHorizontalEdge
		{
			get
			{
				return GetInteger(VrDictionary.Tags.ShutterLowerHorizontalEdge);
			}
			set
			{
				SetInteger(VrDictionary.Tags.ShutterLowerHorizontalEdge, value);
			}
		}

		/// <summary>
		/// This property gets or sets the CenterOfCircularShutter
		/// </summary>
		public IntegerList CenterOfCircularShutter
		{
			get
			{
				// Reading adds an empty IS element when missing; values are edited through the
				// returned list.
				if (!elist.Exists(VrDictionary.Tags.CenterOfCircularShutter))
				{
					elist.Add(new Element(VrDictionary.Tags.CenterOfCircularShutter, VR.IS));
				}
				return new IntegerList(elist.Get(VrDictionary.Tags.CenterOfCircularShutter));
			}
		}

		/// <summary>
		/// This property gets or sets the RadiusOfCircularShutter
		/// </summary>
		public int RadiusOfCircularShutter
		{
			get
			{
				return GetInteger(VrDictionary.Tags.RadiusOfCircularShutter);
			}
			set
			{
				SetInteger(VrDictionary.Tags.RadiusOfCircularShutter, value);
			}
		}

		/// <summary>
		/// This property gets or sets the VerticesOfThePolygonalShutter
		/// </summary>
		public IntegerList VerticesOfThePolygonalShutter
		{
			get
			{
				// Reading creates the empty IS element when absent.
				if (!elist.Exists(VrDictionary.Tags.VerticesOfThePolygonalShutter))
				{
					elist.Add(new Element(VrDictionary.Tags.VerticesOfThePolygonalShutter, VR.IS));
				}
				return new IntegerList(elist.Get(VrDictionary.Tags.VerticesOfThePolygonalShutter));
			}
		}

		/// <summary>
		/// This property gets or sets the ShutterPresentationValue
		/// </summary>
		public int ShutterPresentationValue
		{
			get
			{
				return GetUShort(VrDictionary.Tags.ShutterPresentationValue);
			}
			set
			{
				// The int is cast to short, so values above 32767 wrap; 65535 becomes -1 before it
				// is stored.
				SetUShort(VrDictionary.Tags.ShutterPresentationValue, (short)value);
			}
		}
		#endregion
	}
}
