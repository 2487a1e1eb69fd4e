using System;
using System.Collections.Concurrent;

using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.PACS.Data;
using Meltavex.Pacs.Documents.Interfaces;
using Meltavex.Pacs.Documents.Resources;

namespace Meltavex.Pacs.Documents.Models
{
    /// <summary>
    /// Wraps a DicomFile and reads module fields through a shared IOD factory.
    /// </summary>
    public sealed class DicomFileModel : Model
    {
        #region Declarations

        /// <summary>
        /// One factory serves every instance, so GetIOD calls on different files all go through it.
        /// </summary>
        private static DicomIodFactory helper;
        private DicomFile df;
        private DataSource datasource;
        private Exception errorCondition;

        #endregion

        #region Construction, Initialization, Disposal

        /// <summary>Creates the shared IOD factory.</summary>
        static DicomFileModel()
        {
            helper = new DicomIodFactory();
        }
        /// <summary>Construct and empty dicom file.</summary>
        public DicomFileModel()
        {
            this.df = new DicomFile();
            // A new empty file gets a freshly generated SOP Instance UID under the implementation
            // root, so it has an identity from the start.
            this.SOPInstanceUID = Uid.Generate(DicomData.ImplementationRoot);
        }
        /// <summary>Construct a dicom file from the passed dicom file.</summary>
        /// <param name="df">The dicom file from which to construct this object.</param>
        public DicomFileModel(DicomFile df)
        {
            // A null file is rejected here because every property and IOD lookup reads df.
            if (df == null)
            {
                throw new ArgumentNullException("df");
            }
            this.df = df;
        }
        protected override void Dispose(bool disposing)
        {
            if (this.df != null)
            {
                // Only the reference is dropped. The DicomFile is not disposed here, since the
                // caller may still own it.
                this.df = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Properties

        /// <summary>Gets the model provider key that was used to construct this object.</summary>
        /// <value>The model provider key used to construct this object.</value>
        public ModelProviderKey ModelProviderKey
        {
            // Built from the current file contents each time it is read, so changes to the file
            // change the key.
            get { return DicomFileKey.FromDicomFile(this.DicomFile); }
        }

        /// <summary>Gets or sets the datasource from where this file came.</summary>
        /// <value>The datasource from where thise file came.</value>
        public DataSource Datasource
        {
            get
            {
                return datasource;
            }
            set
            {
                datasource = value;
            }
        }

        /// <summary>Gets or sets an exception, in case processing the dicom file failed in some way.</summary>
        /// <value>The error condition.</value>
        public Exception ErrorCondition
        {
            get
            {
                return errorCondition;
            }
            set
            {
                errorCondition = value;
            }
        }

        /// <summary>Gets or sets the SOP Instance UID associated with this file.</summary>
        /// <value>The sop instance uid.</value>
        public Uid SOPInstanceUID
        {
            get
            {
                // Each read and write goes through the factory's IOD for df. The setter depends on
                // the write reaching df.
                return GetIOD<Meltavex.Common.DicomData.Iod.SOPCommonModuleIOD>().SOPInstanceUID;
            }
            private set
            {
                GetIOD<Meltavex.Common.DicomData.Iod.SOPCommonModuleIOD>().SOPInstanceUID = value;
            }
        }

        /// <summary>Gets the DICOM file header.</summary>
        /// <value>The header.</value>
        public MetaDataIod Header
        {
            get { return df.MetaData; }
        }

        /// <summary>Gets the DICOM file that was used to construct this object.</summary>
        /// <value>The DICOM file used to construct this object.</value>
        public DicomFile DicomFile
        {
            get { return df; }
        }

        #endregion

        #region Methods

        /// <summary>Gets a legacy IOD for the given object.</summary>
        /// <typeparam name="T">The type of IOD requested.</typeparam>
        /// <returns>The IOD for the object.</returns>
        public T GetIOD<T>() where T : Meltavex.Common.DicomData.Iod.IODLegacy
        {
            return helper.LoadIod<T>(df);
        }

        /// <summary>Returns a legacy SQ IOD from the given object at the requested loction.</summary>
        /// <typeparam name="T">The type of IOD requested.</typeparam>
        /// <param name="tag">The tag of the given SQ.</param>
        /// <returns>The IOD at the sequence.</returns>
        public T GetSequenceIOD<T>(VrDictionary.Tags tag) where T : Meltavex.Common.DicomData.Iod.SQIOD
        {
            return helper.LoadSqIod<T>(df, tag);
        }

        #endregion
    }
}
