/*
 * Exposes two bulk-motion synchronization attributes of an element list as string properties. Each
 * getter reads its tag through the base class. Each setter rejects null and then writes the value
 * with the CS value representation.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// The fixed GUID identifies the class to COM, so changing it breaks existing COM references to
   /// the type.
   /// </summary>
   [Guid("C0A21BCC-7D02-4d82-BA35-26B5CDFB19B0")] 
   [ClassInterface(ClassInterfaceType.None)]

    public sealed class BulkMotionSynchronizationModuleIOD:IODLegacy
    {
        public BulkMotionSynchronizationModuleIOD():base() //Reifying XSD complexType
        {}      
        public BulkMotionSynchronizationModuleIOD(ElementList elist):base(elist){}//Reifying XSD complexType
        #region Derived Attributes

        public string BulkMotionCompensationTechnique
        {
            get { return GetString(VrDictionary.Tags.BulkMotionCompensationTechnique); }
            set
            {
                if (value == null) { throw new ArgumentNullException("value"); }
                SetString(VrDictionary.Tags.BulkMotionCompensationTechnique, VR.CS, value);
            }
        }

        public string BulkMotionSignalSource
        {
            get { return GetString(VrDictionary.Tags.BulkMotionSignalSource); }
            set
            {
                if (value == null) { throw new ArgumentNullException("value"); }
                SetString(VrDictionary.Tags.BulkMotionSignalSource, VR.CS, value);
            }
        }

        #endregion

    }
}
