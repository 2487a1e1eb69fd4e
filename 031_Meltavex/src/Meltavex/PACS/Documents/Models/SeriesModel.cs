using System;
using System.Threading;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO;

using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents.Interfaces;
using Meltavex.Pacs.Documents.Resources;

using DatasetType = Meltavex.PACS.Services.DatasetType;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.Pacs.ComponentModel;
using System.Drawing;
using Strings = Meltavex.Pacs.Documents.Resources.Strings;

namespace Meltavex.Pacs.Documents.Models
{
    /// <summary>
    /// Series view model that lazily fills in a thumbnail from a background request. Instances are
    /// equal when they share the same Datasource object and the same study and series UIDs.
    /// </summary>
    public sealed class SeriesModel : Model
    {
        /// <summary>Gets or sets the request processor to use for decoupling network IO from local IO.</summary>
        /// <value>The request processor.</value>
        public static IRequestProcessor NetworkIORequestProcessor = null;

        #region Declarations

        /// <summary>
        /// Shared by every live instance. It is created when the instance count goes from 0 to 1
        /// and dropped when the count returns to 0, so thumbnail loads from all series run through
        /// one two-thread pool.
        /// </summary>
        private static IScheduler scheduler = null;
        /// <summary>
        /// Every thumbnail, placeholder or loaded, is requested and drawn at 128 x 128.
        /// </summary>
        private static Size sizeThumbnail = new Size(128, 128);

        private DataSource datasource;
        private DataSource cacheDatasource = null;
        private Uid seriesInstanceUID = null;
        private Uid studyInstanceUID = null;
        private DatasetType seriesType;

        private string seriesDescription = null;
        private int seriesNumber = -1;
        private int numberOfFiles = 0;
        private bool isKeyImages = false;
        private bool hasCriticalFindings = false;
        private string manufacturer = null;
        private string modality = null;
        private System.DateTime modifiedDate = DateTime.MinValue;

        private Image thumbnail = null;
        /// <summary>
        /// Guards thumbnailLoadResponse. At most one thumbnail request is in flight per instance,
        /// and it is in flight exactly while the field is non-null.
        /// </summary>
        private object thumbnailLoadLock = null;
        private IDisposable thumbnailLoadResponse = null;

        /// <summary>
        /// Counts constructed instances that have not yet been disposed. Finalizers and Dispose
        /// calls both decrement it, so a Dispose call that also lets the finalizer run decrements
        /// twice.
        /// </summary>
        private static long referenceCount = 0;

        #endregion

        #region Construction, Initialization, Disposal

        /// <summary>Initializes a new instance of the SeriesModel class.</summary>
        public SeriesModel()
        {
            // The first instance after the count reaches zero builds a fresh scheduler limited to
            // 2 concurrent threads. Later instances reuse it.
            if (Interlocked.Increment(ref referenceCount) == 1)
            {
                scheduler = new TaskPoolScheduler(new TaskFactory(new ThreadLimitedTaskScheduler(2, ThreadLimitedTaskScheduler.CollectionType.Concurrent)));
            }
            thumbnailLoadLock = new object();
        }

        /// <summary>Initializes a new instance of the SeriesModel class.</summary>
        /// <param name="browserSeriesModel">The browser model.</param>
        /// <param name="source">The source.</param>
        public SeriesModel(Meltavex.Pacs.StudyBrowserView.Models.Series.BrowserSeriesModel browserSeriesModel, DataSource source)
            : this()
        {
            this.SeriesDescription = browserSeriesModel.Description;
            this.HasCriticalFindings = browserSeriesModel.HasCriticalFindings;
            this.IsKeyImages = browserSeriesModel.IsKeyImages;
            this.NumberOfFiles = browserSeriesModel.ImageCount;
            this.Manufacturer = browserSeriesModel.Manufacturer;
            this.Modality = browserSeriesModel.Modality;
            this.ModifiedDate = browserSeriesModel.ModifiedDate;
            int seriesId;
            // A SeriesID that does not parse as an integer becomes 0. The field default of -1 is
            // only seen when this constructor is not used.
            this.SeriesNumber = int.TryParse(browserSeriesModel.SeriesID, out seriesId) ? seriesId : 0;
            this.SeriesInstanceUID = new Uid(browserSeriesModel.SeriesUid);
            this.StudyInstanceUID = new Uid(browserSeriesModel.StudyUid);
            this.SeriesType = (Meltavex.PACS.Services.DatasetType)browserSeriesModel.Type;

            this.Datasource = source;
        }

        /// <summary>Destroys an instance of a SeriesModel object.</summary>
        ~SeriesModel()
        {
            // From the finalizer only the shared reference count is adjusted. Managed fields are
            // left alone because they may already be finalized.
            Dispose(false);
        }

        /// <summary>Cleans up all managed and unmanaged resources.</summary>
        /// <param name="disposing">true to release managed and unmanaged resources; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Runs on both the dispose and finalizer paths, so the last instance to go away
            // releases the shared scheduler.
            if (Interlocked.Decrement(ref referenceCount) == 0)
            {
                scheduler = null;
            }

            if (disposing)
            {
                // Cancels any pending thumbnail request so no callback sets Thumbnail after
                // disposal.
                lock (thumbnailLoadLock)
                {
                    if (thumbnailLoadResponse != null)
                        thumbnailLoadResponse.Dispose();
                    thumbnailLoadResponse = null;
                }

                this.datasource = null;
                this.cacheDatasource = null;
                this.seriesInstanceUID = null;
                this.studyInstanceUID = null;

                if (this.thumbnail != null)
                    this.thumbnail.Dispose();
                this.thumbnail = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets the datasource (remote) against which this series was requested.</summary>
        /// <value>The DataSource.</value>
        public DataSource Datasource
        {
            get
            {
                return datasource;
            }

            set
            {
                if (value != datasource)
                {
                    datasource = value;
                    OnPropertyChanged("Datasource");
                }
            }
        }

        /// <summary>Gets or sets the local cache against which series requests should be cached.</summary>
        /// <value>The cache.</value>
        public DataSource CacheDatasource
        {
            get
            {
                return cacheDatasource;
            }

            set
            {
                if (value != cacheDatasource)
                {
                    cacheDatasource = value;
                    OnPropertyChanged("CacheDatasource");
                }
            }
        }

        /// <summary>Gets or sets the series instance UID.</summary>
        /// <value>The series instance uid.</value>
        public Uid SeriesInstanceUID
        {
            get
            {
                return seriesInstanceUID;
            }

            set
            {
                if (value != seriesInstanceUID)
                {
                    seriesInstanceUID = value;
                    OnPropertyChanged("SeriesInstanceUID");
                }
            }
        }

        /// <summary>Gets or sets the study instance UID of the study to which this series is associated.</summary>
        /// <value>The tudy instance UID.</value>
        public Uid StudyInstanceUID
        {
            get
            {
                return studyInstanceUID;
            }

            set
            {
                if (value != studyInstanceUID)
                {
                    studyInstanceUID = value;
                    OnPropertyChanged("StudyInstanceUID");
                }
            }
        }

        /// <summary>Gets or sets the type of data contained within this series.</summary>
        /// <value>The type of the series.</value>
        public DatasetType SeriesType
        {
            get
            {
                return seriesType;
            }

            set
            {
                if (value != seriesType)
                {
                    seriesType = value;
                    OnPropertyChanged("SeriesType");
                }
            }
        }

        /// <summary>Gets or sets a user-configurable, human-readable description of the series.</summary>
        /// <value>The description of the series.</value>
        public string SeriesDescription
        {
            get
            {
                return seriesDescription;
            }

            set
            {
                // Culture-aware comparison, so only a real text change raises PropertyChanged.
                if (string.Equals(value, seriesDescription, StringComparison.CurrentCulture) == false)
                {
                    seriesDescription = value;
                    OnPropertyChanged("SeriesDescription");
                }
            }
        }

        /// <summary>Gets or sets a user-configurable, relative series identifier. Typically not unique and not stable.</summary>
        /// <value>The series number.</value>
        public int SeriesNumber
        {
            get
            {
                return seriesNumber;
            }

            set
            {
                if (value != seriesNumber)
                {
                    seriesNumber = value;
                    OnPropertyChanged("SeriesNumber");
                }
            }
        }

        /// <summary>Gets or sets the number of files associated with this series.</summary>
        /// <value>The number of files.</value>
        public int NumberOfFiles
        {
            get
            {
                return numberOfFiles;
            }

            set
            {
                if (value != numberOfFiles)
                {
                    numberOfFiles = value;
                    OnPropertyChanged("NumberOfFiles");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether this series is key images.</summary>
        /// <value>true if this series is key images, false if not.</value>
        public bool IsKeyImages
        {
            get
            {
                return isKeyImages;
            }

            set
            {
                if (value != isKeyImages)
                {
                    isKeyImages = value;
                    OnPropertyChanged("IsKeyImages");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether this series has critical findings.</summary>
        /// <value>true if this series has critical findings, false if not.</value>
        public bool HasCriticalFindings
        {
            get
            {
                return hasCriticalFindings;
            }

            set
            {
                if (value != hasCriticalFindings)
                {
                    hasCriticalFindings = value;
                    OnPropertyChanged("HasCriticalFindings");
                }
            }
        }

        /// <summary>Gets or sets the manufacturer of the imaging equipment with which this series was created.</summary>
        /// <value>The manufacturer.</value>
        public string Manufacturer
        {
            get
            {
                return manufacturer;
            }

            set
            {
                if (string.Equals(value, manufacturer, StringComparison.CurrentCulture) == false)
                {
                    manufacturer = value;
                    OnPropertyChanged("Manufacturer");
                }
            }
        }

        /// <summary>Gets or sets the modality of the imaging equipment that was used to acquire the data within this series.</summary>
        /// <value>The modality.</value>
        public string Modality
        {
            get
            {
                return modality;
            }

            set
            {
                // Uses an ordinal comparison, unlike the culture-aware one used for description
                // and manufacturer.
                if (string.Equals(value, modality) == false)
                {
                    modality = value;
                    OnPropertyChanged("Modality");
                }
            }
        }

        /// <summary>Gets or sets the date and time that the data was most recently modified.</summary>
        /// <value>The modified date.</value>
        public System.DateTime ModifiedDate
        {
            get
            {
                return modifiedDate;
            }

            set
            {
                if (value != modifiedDate)
                {
                    modifiedDate = value;
                    OnPropertyChanged("ModifiedDate");
                }
            }
        }

        /// <summary>Gets a preview image for this series.</summary>
        /// <value>The thumbnail.</value>
        public Image Thumbnail
        {
            get
            {
                // On first read a placeholder is returned at once and a load is started. Non-image
                // series get an "unavailable" placeholder, and the load step does nothing for
                // them.
                if (thumbnail == null)
                {
                    string thumbnailMessage = this.SeriesType == DatasetType.Image ? Strings.ThumbnailLoading : Strings.ThumbnailUnavailable;
                    thumbnail = ConstructBlankImage(sizeThumbnail, thumbnailMessage);
                    this.RefreshThumbnail();
                }
                return thumbnail;
            }

            // Always raises PropertyChanged, even when the same image is set again. The previous
            // image is not disposed here.
            private set
            {
                thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        #endregion

        #region Methods

        /// <summary>Replace the thumbnail with a message that the thumbnail is loading, start an asynchronous request for the actual thumbnail.</summary>
        public void RefreshThumbnail()
        {
            // Starts a new request only when none is pending, so repeated reads or refreshes never
            // stack requests.
            lock (thumbnailLoadLock)
            {
                if (thumbnailLoadResponse == null)
                {
                    this.LoadSeriesThumbnailAsync();
                }
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as SeriesModel);
        }

        /// <summary>Determines whether the specified obj is equal to the current <see cref="T:System.Object"/>.</summary>
        /// <param name="obj">The obj.</param>
        /// <returns>true if the specified obj is equal to the current <see cref="T:System.Object"/>; otherwise, false.</returns>
        public bool Equals(SeriesModel obj)
        {
            // base.Equals is checked first. If it is false, the models still match when they hold
            // the same Datasource reference and equal study and series UIDs.
            bool equals = base.Equals(obj);
            if (equals == false)
            {
                if (obj != null)
                {
                    equals = object.ReferenceEquals(this.Datasource, obj.Datasource) &&
                             this.StudyInstanceUID == obj.StudyInstanceUID &&
                             this.SeriesInstanceUID == obj.SeriesInstanceUID;
                }
            }
            return equals;
        }

        /// <summary>Serves as a hash function for a particular type.</summary>
        /// <returns>A hash code for the current <see cref="T:System.Object"/>.</returns>
        public override int GetHashCode()
        {
            // Defers to the base type. GenerateHashCode below supplies the UID-based value that
            // keeps equal models hashing equally.
            return base.GetHashCode();
        }

        /// <summary>Implements the operator ==. Can cause null reference exceptions if datasource is unset in either LHS or RHS.</summary>
        /// <param name="lhs">The LHS.</param>
        /// <param name="rhs">The RHS.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(SeriesModel lhs, SeriesModel rhs)
        {
            bool equals = false;
            // "is object" tests for null without calling the overloaded == again, which would
            // recurse.
            if (lhs is object == false)
            {
                equals = rhs is object == false;
            }
            else
            {
                equals = lhs.Equals(rhs);
            }
            return equals;
        }

        /// <summary>Implements the operator!=. Can cause null reference exceptions if datasource is unset in either LHS or RHS.</summary>
        /// <param name="lhs">The LHS.</param>
        /// <param name="rhs">The RHS.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(SeriesModel lhs, SeriesModel rhs)
        {
            bool equals = false;
            if (lhs is object == false)
            {
                equals = rhs is object == true;
            }
            else
            {
                equals = lhs.Equals(rhs) == false;
            }
            return equals;
        }

        /// <summary>Serves as a hash function for a particular type. This can not error out.</summary>
        /// <returns>A hash code for the current <see cref="T:System.Object"/>.</returns>
        protected override int GenerateHashCode()
        {
            // XOR of the two UID hashes. A missing UID falls back to the base hash, so the result
            // is valid while the UIDs are unset.
            int hashcode = ((this.SeriesInstanceUID != null) ? this.SeriesInstanceUID.GetHashCode() : base.GenerateHashCode())
                         ^ ((this.StudyInstanceUID != null) ? this.StudyInstanceUID.GetHashCode() : base.GenerateHashCode());
            return hashcode;
        }

        /// <summary>Converts this series into a study browser series model.</summary>
        /// <returns>The study browser series model.</returns>
        public Meltavex.Pacs.StudyBrowserView.Models.Series.BrowserSeriesModel ToBrowserSeriesModel()
        {
            return new Meltavex.Pacs.StudyBrowserView.Models.Series.BrowserSeriesModel
            {
                Description = this.SeriesDescription,
                HasCriticalFindings = this.HasCriticalFindings,
                IsKeyImages = this.IsKeyImages,
                ImageCount = this.NumberOfFiles,
                Manufacturer = this.Manufacturer,
                Modality = this.Modality,
                ModifiedDate = this.ModifiedDate,
                SeriesID = this.SeriesNumber.ToString(),
                SeriesUid = (string)this.SeriesInstanceUID,
                StudyUid = (string)this.StudyInstanceUID,
            };
        }

        #endregion

        #region Helpers

        /// <summary>Async-enabled foreground task to request an initial series thumbnail from the request processor.</summary>
        private void LoadSeriesThumbnailAsync()
        {
            // No request is made without a datasource or series UID, or for non-image series. The
            // placeholder then stays as it is.
            if (this.Datasource != null && this.SeriesInstanceUID != null && this.SeriesType == DatasetType.Image)
            {
                var thumbnailArgs = new CacheLoader.GraphicArgs
                {
                    Datasource = this.Datasource,
                    SeriesUID = this.SeriesInstanceUID,
                    Size = sizeThumbnail
                };
                // Runs CreateSeriesImage on the shared two-thread scheduler. The subscription is
                // kept so Dispose or the Ended callback can release it. It is assigned while
                // RefreshThumbnail holds the lock.
                thumbnailLoadResponse = Observable.ToAsync<object, Image>(CacheLoader.CreateSeriesImage, scheduler)(thumbnailArgs)
                    .Subscribe<Image>(OnLoadSeriesThumbnailSuccess, OnLoadSeriesThumbnailFailed, OnLoadSeriesThumbnailEnded);
            }
        }

        /// <summary>foreground task on success of an async thumbnail request.</summary>
        /// <param name="thumbnail">The thumbnail.</param>
        private void OnLoadSeriesThumbnailSuccess(Image thumbnail)
        {
            // A null result leaves the "loading" placeholder in place.
            if (thumbnail != null)
            {
                this.Thumbnail = thumbnail;
            }
        }

        /// <summary>foreground task on failure of an async thumbnail request.</summary>
        /// <param name="exception">The exception.</param>
        private void OnLoadSeriesThumbnailFailed(Exception exception)
        {
            bool errorIndicatesMorePreviewFilesMightBeComing = false;
            // An IOException is treated as "preview not ready yet". It is not logged and the
            // request is reissued, which retries with no limit or delay for as long as
            // IOExceptions continue.
            if (exception is IOException)
            {
                errorIndicatesMorePreviewFilesMightBeComing = true;
            }
            else
            {
                var Log = new LogRequestEventArgs(
                    string.Format(Strings.ErrorGettingSeriesThumbnailFromDatasource, this.Datasource.SourceName, this.SeriesInstanceUID), LogLevel.Error, exception);
                base.OnLogRequest(Log);
            }
            // The pending request must be cleared before the retry, or RefreshThumbnail would see
            // it and do nothing.
            OnLoadSeriesThumbnailEnded();
            if (errorIndicatesMorePreviewFilesMightBeComing)
            {
                // Retry
                RefreshThumbnail();
            }
            else
            {
                // Show bad thumbnail.
                Thumbnail = ConstructBlankImage(sizeThumbnail, Strings.ThumbnailLoadError);
            }
        }

        /// <summary>foreground task on completion of an async thumbnail request.</summary>
        private void OnLoadSeriesThumbnailEnded()
        {
            lock (thumbnailLoadLock)
            {
                // Rx does not call OnCompleted after OnError, so the failure handler calls this
                // itself. It assumes a subscription is still recorded when it runs.
                thumbnailLoadResponse.Dispose();
                thumbnailLoadResponse = null;
            }
        }

        /// <summary>Construct a blank image with the specified message.</summary>
        /// <param name="size">The size of the blank image.</param>
        /// <param name="message">The message to display on the blank image.</param>
        /// <returns>A blank image with a message string drawn in the middle.</returns>
        private Image ConstructBlankImage(Size size, string message)
        {
            // Placeholder: dark grey square with the message centred in white text.
            Bitmap image = new Bitmap(size.Width, size.Height);
            Graphics graphics = System.Drawing.Graphics.FromImage(image);
            graphics.FillRectangle(new SolidBrush(Color.DarkGray), 0, 0, size.Width, size.Height);
            StringFormat stringformat = new StringFormat();
            stringformat.Alignment = StringAlignment.Center;
            stringformat.LineAlignment = StringAlignment.Center;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            graphics.DrawString(message, new Font("Tahoma", 12), Brushes.White, new RectangleF(0, 0, size.Width, size.Height), stringformat);
            return image;
        }

        #endregion
    }

    #region Public Extensions

    /// <summary>
    /// Conversions and copy helpers for SeriesModel.
    /// </summary>
    public static class SeriesModelExtensions
    {
        #region Conversions

        public static SeriesStudyInfo ToSeriesStudyInfo(this SeriesModel obj)
        {
            return new SeriesStudyInfo
            {
                Description = obj.SeriesDescription,
                HasCriticalFindings = obj.HasCriticalFindings,
                IsKeyImages = obj.IsKeyImages,
                Manufacturer = obj.Manufacturer,
                Modality = obj.Modality,
                ModifiedDate = obj.ModifiedDate,
                NumImages = obj.NumberOfFiles,
                SeriesID = obj.SeriesNumber.ToString(),
                SeriesUID = obj.SeriesInstanceUID,
                StudyUID = obj.StudyInstanceUID,
                Type = (byte)obj.SeriesType,
            };
        }

        #endregion

        #region Editing

        /// <summary>
        /// Copies every data property from src, including the identity UIDs and datasources, so
        /// obj's equality and hash follow src afterwards. Each setter raises PropertyChanged only
        /// for values that actually change.
        /// </summary>
        public static void UpdateProperties(this SeriesModel obj, SeriesModel src)
        {
            obj.Datasource = src.Datasource;
            obj.CacheDatasource = src.CacheDatasource;
            obj.HasCriticalFindings = src.HasCriticalFindings;
            obj.IsKeyImages = src.IsKeyImages;
            obj.Manufacturer = src.Manufacturer;
            obj.Modality = src.Modality;
            obj.ModifiedDate = src.ModifiedDate;
            obj.NumberOfFiles = src.NumberOfFiles;
            obj.SeriesDescription = src.SeriesDescription;
            obj.SeriesInstanceUID = src.SeriesInstanceUID;
            obj.SeriesNumber = src.SeriesNumber;
            obj.SeriesType = src.SeriesType;
            obj.StudyInstanceUID = src.StudyInstanceUID;
        }

        #endregion
    }

    #endregion
}
