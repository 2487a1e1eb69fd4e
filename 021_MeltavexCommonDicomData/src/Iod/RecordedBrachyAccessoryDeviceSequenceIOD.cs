using System;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// Recorded Brachy Accessory Device Sequence
   /// </summary>
   /// <remarks>This is Sequence SQ 300A,0282</remarks>
   public sealed class RecordedBrachyAccessoryDeviceSequenceIOD : SQIOD
   {
      #region Constructors

      /// <summary>
      /// Creates a new, empty Recorded_Brachy_Accessory_Device_Sequence
      /// </summary>
      public RecordedBrachyAccessoryDeviceSequenceIOD() : base(VrDictionary.Tags.RecordedBrachyAccessoryDeviceSequence) { }


      /// <summary>
      /// Creates a new Recorded_Brachy_Accessory_Device_Sequence from an Element.
      /// </summary>
      /// <param name="e">An Element with the RecordedBrachyAccessoryDeviceSequence tag.</param>
      /// <exception cref="ArgumentNullException">If <c>e</c> is null</exception>
      /// <exception cref="ApplicationException">If <c>e</c> contains another Tag</exception>
      public RecordedBrachyAccessoryDeviceSequenceIOD(Element e) : base(e)
      {
         // A null element is refused with ArgumentNullException.
         if (e == null) throw new ArgumentNullException("e");
         // Only an element with the Recorded Brachy Accessory Device Sequence tag is accepted.
         if (e.Tag != VrDictionary.Tags.RecordedBrachyAccessoryDeviceSequence) throw new ApplicationException("Invalid element for Recorded_Brachy_Accessory_Device_Sequence");
      }

      #endregion
      #region Methods

      /// <summary>
      /// Sets and Gets the Referenced_Brachy_Accessory_Device_Number
      /// </summary>
      /// <remarks>300C,0285</remarks>
      public string ReferencedBrachyAccessoryDeviceNumber
      {
         get { return GetString(VrDictionary.Tags.ReferencedBrachyAccessoryDeviceNumber); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as IS, so the text must hold a decimal integer.
            SetString(VrDictionary.Tags.ReferencedBrachyAccessoryDeviceNumber, VR.IS, value);
         }
      }


      /// <summary>
      /// Sets and Gets the Brachy_Accessory_Device_ID
      /// </summary>
      /// <remarks>300A,0286</remarks>
      public string BrachyAccessoryDeviceID
      {
         get { return GetString(VrDictionary.Tags.BrachyAccessoryDeviceId); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as SH, the DICOM Short String representation.
            SetString(VrDictionary.Tags.BrachyAccessoryDeviceId, VR.SH, value);
         }
      }


      /// <summary>
      /// Sets and Gets the Brachy_Accessory_Device_Type
      /// </summary>
      /// <remarks>300A,0288</remarks>
      public string BrachyAccessoryDeviceType
      {
         get { return GetString(VrDictionary.Tags.BrachyAccessoryDeviceType); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as CS, a coded device type term.
            SetString(VrDictionary.Tags.BrachyAccessoryDeviceType, VR.CS, value);
         }
      }


      /// <summary>
      /// Sets and Gets the Brachy_Accessory_Device_Name
      /// </summary>
      /// <remarks>300A,0289</remarks>
      public string BrachyAccessoryDeviceName
      {
         get { return GetString(VrDictionary.Tags.BrachyAccessoryDeviceName); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as LO, the DICOM Long String representation.
            SetString(VrDictionary.Tags.BrachyAccessoryDeviceName, VR.LO, value);
         }
      }

      #endregion
   }
}
