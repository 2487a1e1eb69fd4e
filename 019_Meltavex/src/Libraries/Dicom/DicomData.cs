/*
 * Defines a DataSet holding five typed tables, Patients, Studies, Series, Images and Elements,
 * each given its columns in its own constructor. Each table class overrides the row factory so
 * that NewRow returns its own row class, and overrides CreateInstance so that copies of the table
 * keep their type. Row classes read columns through DicomDataRow.GetValue, which unboxes the
 * stored value and throws StrongTypingException on DBNull; Is…Null methods let callers test some
 * columns first. No keys or relations link the tables, so rows are matched only by the UID values
 * they hold.
 */
using System;
using System.Data;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Typed data set of DICOM query results (patients, studies, series, images) and of the
    /// elements of a data set as shown in element lists.
    /// </summary>
    [Serializable]
    public class DicomData : DataSet
    {
        /// <summary>
        /// The accessor properties below look the tables up by the TableName each table sets in its
        /// constructor; if a name changes, the lookup finds no table and the property returns null.
        /// </summary>
        public DicomData()
        {
            DataSetName = "DicomData";
            Tables.Add(new PatientsDataTable());
            Tables.Add(new StudiesDataTable());
            Tables.Add(new SeriesDataTable());
            Tables.Add(new ImagesDataTable());
            Tables.Add(new ElementsDataTable());
        }

        public PatientsDataTable Patients
        {
            // The table is looked up by name on each call rather than kept in a field, so the
            // property returns whatever table Tables holds under that name.
            get { return (PatientsDataTable)Tables["Patients"]; }
        }

        public StudiesDataTable Studies
        {
            get { return (StudiesDataTable)Tables["Studies"]; }
        }

        public SeriesDataTable Series
        {
            get { return (SeriesDataTable)Tables["Series"]; }
        }

        public ImagesDataTable Images
        {
            get { return (ImagesDataTable)Tables["Images"]; }
        }

        public ElementsDataTable Elements
        {
            get { return (ElementsDataTable)Tables["Elements"]; }
        }

        /// <summary>
        /// Base of the rows: a column read while it holds no value throws, as in a generated
        /// typed data set.
        /// </summary>
        public abstract class DicomDataRow : DataRow
        {
            protected DicomDataRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// Reads the column by name and unboxes it to T, so T must be the column's exact type:
            /// reading an int column as long throws InvalidCastException.
            /// </summary>
            protected T GetValue<T>(string column)
            {
                object value = this[column];
                // DBNull.Value is a single instance, so a reference comparison suffices. No column
                // has a default, so a row fresh from NewRow holds DBNull everywhere, and any
                // getter called before its setter throws here.
                if (value == DBNull.Value)
                    throw new StrongTypingException(string.Format("The value for column '{0}' in table '{1}' is DBNull.", column, Table.TableName), null);
                return (T)value;
            }
        }

        /// <summary>
        /// TypedTableBase lets the table be enumerated directly as PatientsRow values.
        /// </summary>
        public class PatientsDataTable : TypedTableBase<PatientsRow>
        {
            public PatientsDataTable()
            {
                TableName = "Patients";
                // No column is marked non-null or unique, so a row can be added with any column
                // empty, PatientID included.
                Columns.Add("PatientID", typeof(string));
                Columns.Add("FirstName", typeof(string));
                Columns.Add("LastName", typeof(string));
                Columns.Add("BirthTime", typeof(DateTime));
                Columns.Add("Gender", typeof(string));
                Columns.Add("EthnicGroup", typeof(string));
                Columns.Add("PatientComments", typeof(string));
                Columns.Add("NumStudies", typeof(int));
                Columns.Add("NumSeries", typeof(int));
                Columns.Add("NumImages", typeof(int));
                Columns.Add("PatientGroup", typeof(string));
            }

            /// <summary>
            /// The row stays detached until AddPatientsRow is called; the NewRowFromBuilder
            /// override below is what makes NewRow build a PatientsRow.
            /// </summary>
            public PatientsRow NewPatientsRow()
            {
                return (PatientsRow)NewRow();
            }

            public void AddPatientsRow(PatientsRow row)
            {
                // Rows.Add throws if the row already belongs to a table.
                Rows.Add(row);
            }

            protected override DataTable CreateInstance()
            {
                // Used when the table is cloned or copied, so the copy is again a
                // PatientsDataTable whose NewRow makes PatientsRow.
                return new PatientsDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new PatientsRow(builder);
            }

            protected override Type GetRowType()
            {
                // Reports the row class, so arrays of rows that the table builds, such as Select
                // results, hold PatientsRow.
                return typeof(PatientsRow);
            }
        }

        public class PatientsRow : DicomDataRow
        {
            internal PatientsRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string PatientID
            {
                // PatientID, FirstName and LastName have no Is…Null method here; IsNull with the
                // column name tests them before reading.
                get { return GetValue<string>("PatientID"); }
                // Assigning null stores DBNull in the row, so reading the property back afterwards
                // throws.
                set { this["PatientID"] = value; }
            }

            public string FirstName
            {
                get { return GetValue<string>("FirstName"); }
                set { this["FirstName"] = value; }
            }

            public string LastName
            {
                get { return GetValue<string>("LastName"); }
                set { this["LastName"] = value; }
            }

            public DateTime BirthTime
            {
                // DateTime is a value type, so the getter cannot return null and throws instead
                // when BirthTime is empty; call IsBirthTimeNull first.
                get { return GetValue<DateTime>("BirthTime"); }
                set { this["BirthTime"] = value; }
            }

            public string Gender
            {
                get { return GetValue<string>("Gender"); }
                set { this["Gender"] = value; }
            }

            public string EthnicGroup
            {
                get { return GetValue<string>("EthnicGroup"); }
                set { this["EthnicGroup"] = value; }
            }

            public string PatientComments
            {
                get { return GetValue<string>("PatientComments"); }
                set { this["PatientComments"] = value; }
            }

            public int NumStudies
            {
                get { return GetValue<int>("NumStudies"); }
                // The int is boxed on assignment and unboxed by GetValue<int>, which matches the
                // column's int type.
                set { this["NumStudies"] = value; }
            }

            public int NumSeries
            {
                get { return GetValue<int>("NumSeries"); }
                set { this["NumSeries"] = value; }
            }

            public int NumImages
            {
                get { return GetValue<int>("NumImages"); }
                set { this["NumImages"] = value; }
            }

            public string PatientGroup
            {
                get { return GetValue<string>("PatientGroup"); }
                set { this["PatientGroup"] = value; }
            }

            public bool IsBirthTimeNull()
            {
                // Each Is…Null method wraps DataRow.IsNull for one column and is the check to make
                // before calling that column's getter.
                return IsNull("BirthTime");
            }

            public bool IsGenderNull()
            {
                return IsNull("Gender");
            }

            public bool IsEthnicGroupNull()
            {
                return IsNull("EthnicGroup");
            }

            public bool IsPatientCommentsNull()
            {
                return IsNull("PatientComments");
            }

            public bool IsNumStudiesNull()
            {
                return IsNull("NumStudies");
            }

            public bool IsNumSeriesNull()
            {
                return IsNull("NumSeries");
            }

            public bool IsNumImagesNull()
            {
                return IsNull("NumImages");
            }

            public bool IsPatientGroupNull()
            {
                return IsNull("PatientGroup");
            }
        }

        public class StudiesDataTable : TypedTableBase<StudiesRow>
        {
            public StudiesDataTable()
            {
                TableName = "Studies";
                // StudyUID is the value that Series rows repeat in their own StudyUID column;
                // nothing checks that a matching study row exists.
                Columns.Add("StudyUID", typeof(string));
                Columns.Add("StudyID", typeof(string));
                Columns.Add("Accession", typeof(string));
                Columns.Add("AnatomicalArea", typeof(string));
                Columns.Add("Modalities", typeof(string));
                Columns.Add("Institution", typeof(string));
                Columns.Add("StudyDate", typeof(DateTime));
                Columns.Add("NumSeries", typeof(int));
                Columns.Add("NumImages", typeof(int));
                Columns.Add("InstitutionalDepartmentName", typeof(string));
                Columns.Add("AdmissionID", typeof(string));
                // SiteCode is the last column, although its property comes earlier. Properties go
                // by column name, so only position-based access, such as ItemArray, depends on
                // this order.
                Columns.Add("SiteCode", typeof(string));
            }

            public StudiesRow NewStudiesRow()
            {
                return (StudiesRow)NewRow();
            }

            public void AddStudiesRow(StudiesRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Same role as in PatientsDataTable: a clone or copy stays a StudiesDataTable.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new StudiesDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new StudiesRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(StudiesRow);
            }
        }

        public class StudiesRow : DicomDataRow
        {
            internal StudiesRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string StudyUID
            {
                get { return GetValue<string>("StudyUID"); }
                set { this["StudyUID"] = value; }
            }

            public string StudyID
            {
                get { return GetValue<string>("StudyID"); }
                set { this["StudyID"] = value; }
            }

            public string Accession
            {
                get { return GetValue<string>("Accession"); }
                set { this["Accession"] = value; }
            }

            public string AnatomicalArea
            {
                get { return GetValue<string>("AnatomicalArea"); }
                set { this["AnatomicalArea"] = value; }
            }

            public string Modalities
            {
                get { return GetValue<string>("Modalities"); }
                set { this["Modalities"] = value; }
            }

            public string Institution
            {
                get { return GetValue<string>("Institution"); }
                set { this["Institution"] = value; }
            }

            public string SiteCode
            {
                get { return GetValue<string>("SiteCode"); }
                set { this["SiteCode"] = value; }
            }

            public DateTime StudyDate
            {
                // StudyDate has no Is…Null method here, so an empty date can only be tested with
                // IsNull("StudyDate") before this getter.
                get { return GetValue<DateTime>("StudyDate"); }
                set { this["StudyDate"] = value; }
            }

            public int NumSeries
            {
                get { return GetValue<int>("NumSeries"); }
                set { this["NumSeries"] = value; }
            }

            public int NumImages
            {
                get { return GetValue<int>("NumImages"); }
                set { this["NumImages"] = value; }
            }

            public string InstitutionalDepartmentName
            {
                get { return GetValue<string>("InstitutionalDepartmentName"); }
                set { this["InstitutionalDepartmentName"] = value; }
            }

            public string AdmissionID
            {
                get { return GetValue<string>("AdmissionID"); }
                set { this["AdmissionID"] = value; }
            }

            /// <summary>
            /// Only StudyID, Accession, AnatomicalArea, Modalities, NumSeries and NumImages have
            /// Is…Null methods; the other study columns need IsNull with the column name.
            /// </summary>
            public bool IsStudyIDNull()
            {
                return IsNull("StudyID");
            }

            public bool IsAccessionNull()
            {
                return IsNull("Accession");
            }

            public bool IsAnatomicalAreaNull()
            {
                return IsNull("AnatomicalArea");
            }

            public bool IsModalitiesNull()
            {
                return IsNull("Modalities");
            }

            public bool IsNumSeriesNull()
            {
                return IsNull("NumSeries");
            }

            public bool IsNumImagesNull()
            {
                return IsNull("NumImages");
            }
        }

        public class SeriesDataTable : TypedTableBase<SeriesRow>
        {
            public SeriesDataTable()
            {
                TableName = "Series";
                Columns.Add("SeriesUID", typeof(string));
                // StudyUID links a series to its study by value only.
                Columns.Add("StudyUID", typeof(string));
                Columns.Add("SeriesID", typeof(string));
                Columns.Add("Modality", typeof(string));
                Columns.Add("Description", typeof(string));
                // NumImages is the only series column with an Is…Null method below.
                Columns.Add("NumImages", typeof(int));
            }

            public SeriesRow NewSeriesRow()
            {
                return (SeriesRow)NewRow();
            }

            public void AddSeriesRow(SeriesRow row)
            {
                Rows.Add(row);
            }

            protected override DataTable CreateInstance()
            {
                return new SeriesDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SeriesRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(SeriesRow);
            }
        }

        public class SeriesRow : DicomDataRow
        {
            internal SeriesRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string SeriesUID
            {
                get { return GetValue<string>("SeriesUID"); }
                set { this["SeriesUID"] = value; }
            }

            public string StudyUID
            {
                // Throws like the other getters when empty; nothing here fills this value from a
                // study row.
                get { return GetValue<string>("StudyUID"); }
                set { this["StudyUID"] = value; }
            }

            public string SeriesID
            {
                get { return GetValue<string>("SeriesID"); }
                set { this["SeriesID"] = value; }
            }

            public string Modality
            {
                get { return GetValue<string>("Modality"); }
                set { this["Modality"] = value; }
            }

            public string Description
            {
                get { return GetValue<string>("Description"); }
                set { this["Description"] = value; }
            }

            public int NumImages
            {
                get { return GetValue<int>("NumImages"); }
                set { this["NumImages"] = value; }
            }

            /// <summary>
            /// Call this before NumImages, whose int getter throws when the cell is empty.
            /// </summary>
            public bool IsNumImagesNull()
            {
                return IsNull("NumImages");
            }
        }

        /// <summary>
        /// No Is…Null methods are defined for images, so every getter throws on an empty cell
        /// unless IsNull(column) is checked first.
        /// </summary>
        public class ImagesDataTable : TypedTableBase<ImagesRow>
        {
            public ImagesDataTable()
            {
                TableName = "Images";
                Columns.Add("InstanceUID", typeof(string));
                Columns.Add("ImageNumber", typeof(int));
                Columns.Add("MIMEType", typeof(string));
                Columns.Add("NumberOfFrames", typeof(int));
                Columns.Add("SamplesPerPixel", typeof(int));
                // The columns named Rows and Columns are reached by string, so they do not clash
                // with the table's own Rows and Columns collections.
                Columns.Add("Rows", typeof(int));
                Columns.Add("Columns", typeof(int));
                Columns.Add("BitsAllocated", typeof(int));
            }

            public ImagesRow NewImagesRow()
            {
                return (ImagesRow)NewRow();
            }

            public void AddImagesRow(ImagesRow row)
            {
                Rows.Add(row);
            }

            protected override DataTable CreateInstance()
            {
                return new ImagesDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ImagesRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(ImagesRow);
            }
        }

        public class ImagesRow : DicomDataRow
        {
            internal ImagesRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string InstanceUID
            {
                get { return GetValue<string>("InstanceUID"); }
                set { this["InstanceUID"] = value; }
            }

            public int ImageNumber
            {
                // Like every int property here, the getter throws rather than returning 0 when the
                // cell is empty.
                get { return GetValue<int>("ImageNumber"); }
                set { this["ImageNumber"] = value; }
            }

            public string MIMEType
            {
                get { return GetValue<string>("MIMEType"); }
                set { this["MIMEType"] = value; }
            }

            public int NumberOfFrames
            {
                get { return GetValue<int>("NumberOfFrames"); }
                set { this["NumberOfFrames"] = value; }
            }

            public int SamplesPerPixel
            {
                get { return GetValue<int>("SamplesPerPixel"); }
                set { this["SamplesPerPixel"] = value; }
            }

            public int Rows
            {
                // Reads the column named Rows, not DataTable.Rows; the property on ImagesRow hides
                // nothing from the table.
                get { return GetValue<int>("Rows"); }
                set { this["Rows"] = value; }
            }

            public int Columns
            {
                get { return GetValue<int>("Columns"); }
                set { this["Columns"] = value; }
            }

            public int BitsAllocated
            {
                get { return GetValue<int>("BitsAllocated"); }
                set { this["BitsAllocated"] = value; }
            }
        }

        public class ElementsDataTable : TypedTableBase<ElementsRow>
        {
            public ElementsDataTable()
            {
                TableName = "Elements";
                // The column's uint type is what lets GetValue<uint> unbox the Tag value that is
                // read back.
                Columns.Add("Tag", typeof(uint));
                Columns.Add("Name", typeof(string));
                Columns.Add("Type", typeof(string));
                Columns.Add("Value", typeof(string));
            }

            public ElementsRow NewElementsRow()
            {
                return (ElementsRow)NewRow();
            }

            public void AddElementsRow(ElementsRow row)
            {
                Rows.Add(row);
            }

            protected override DataTable CreateInstance()
            {
                // A clone or copy of the element list stays an ElementsDataTable whose rows are
                // ElementsRow.
                return new ElementsDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ElementsRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(ElementsRow);
            }
        }

        public class ElementsRow : DicomDataRow
        {
            internal ElementsRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public uint Tag
            {
                // Throws StrongTypingException for a row whose Tag was never set.
                get { return GetValue<uint>("Tag"); }
                set { this["Tag"] = value; }
            }

            public string Name
            {
                get { return GetValue<string>("Name"); }
                set { this["Name"] = value; }
            }

            public string Type
            {
                get { return GetValue<string>("Type"); }
                set { this["Type"] = value; }
            }

            public string Value
            {
                // Value is stored as text, and reading it when empty throws like every other
                // getter; IsNull("Value") tests it first.
                get { return GetValue<string>("Value"); }
                set { this["Value"] = value; }
            }
        }
    }
}
