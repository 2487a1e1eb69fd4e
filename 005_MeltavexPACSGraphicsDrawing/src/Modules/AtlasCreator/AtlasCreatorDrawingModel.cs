/*
 * Backs the atlas creator window: the user picks a folder, and the create command turns the XML
 * atlas item files in it into VoiMaps. All the maps are then saved together as one atlas.xml. The
 * folder is chosen through the SelectSourceDirectory event, whose handler in the view returns the
 * path in the event args. The create command stays disabled until that path names an existing
 * directory. The saved file lands in the folder ActivationAtlas reads its custom atlas from.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using Meltavex.PACS.Graphics.Drawing.Models.Annotations;
using System.Xml.Serialization;
using System.Collections.Generic;
using Meltavex.PACS.Graphics.Drawing.Modules.Atlas;
using Meltavex.Common.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing.Modules.AtlasCreator
{
    // -------------------------------------------------------------------------
    // AtlasCreatorDrawingModel Class
    // -------------------------------------------------------------------------
    class AtlasCreatorDrawingModel : DrawingModel, INotifyPropertyChanged
    {
        // ---------------------------------------------------------------------
        // Constructors
        // ---------------------------------------------------------------------
        #region Constructors

        // Empty
        public AtlasCreatorDrawingModel() : base() { }

        #endregion Constructors

        // ---------------------------------------------------------------------
        // Inherited Properties
        // ---------------------------------------------------------------------
        #region Inherited Properties

        public override string Name
        {
            get
            {
                return Strings.AtlasCreator;
            }
        }

        /// <summary>
        /// These overrides return constants: the model reports itself valid, visible in any
        /// container and hit by any mouse point.
        /// </summary>
        public override bool ModelValid
        {
            get
            {
                return true;
            }
        }

        #endregion Inherited Properties

        // ---------------------------------------------------------------------
        // Inherited Methods
        // ---------------------------------------------------------------------
        #region Inherited Methods

        public override Boolean IsVisibleInContainer(IDrawingContainer container)
        {
            return true;
        }

        #endregion Inherited Methods

        // ---------------------------------------------------------------------
        // Properties
        // ---------------------------------------------------------------------
        #region Properties

        private string _sourceDirectory = string.Empty;
        /// <summary>
        /// Only DoSelectSourceDirectory assigns this, and it may set it to null when the handler
        /// returns no path.
        /// </summary>
        public string SourceDirectory {
            get
            {
                return _sourceDirectory;
            }
            private set
            {
                if (value != _sourceDirectory)
                {
                    _sourceDirectory = value;
                    OnPropertyChanged("SourceDirectory");
                }
            }
        }

        /// <summary>
        /// Counts every file attempted during DoCreateAtlas, including files that fail to parse,
        /// and is reset to 0 when the loop ends.
        /// </summary>
        private int _progressValue = 0;
        public int ProgressValue {
            get
            {
                return _progressValue;
            }
            set
            {
                if (value != _progressValue)
                {
                    _progressValue = value;
                    OnPropertyChanged("ProgressValue");
                }
            }
        }

        /// <summary>
        /// Starts as the number of files found, then drops by one for each map added to the
        /// resource. For example, 5 files with 3 readable ones end at 2.
        /// </summary>
        private int _numberOfFiles = 0;
        public int NumberOfFiles {
            get
            {
                return _numberOfFiles;
            }
            set
            {
                if (value != _numberOfFiles)
                {
                    _numberOfFiles = value;
                    OnPropertyChanged("NumberOfFiles");
                }
            }
        }

        private DelegateCommand _cmdSelectSourceDirectory;
        public ICommand SelectSourceDirectoryCommand
        {
            get
            {
                if (_cmdSelectSourceDirectory == null)
                {
                    _cmdSelectSourceDirectory = new DelegateCommand(DoSelectSourceDirectory);
                }
                return _cmdSelectSourceDirectory;
            }
        }

        private DelegateCommand _cmdCreateAtlas;
        /// <summary>
        /// Created on first access and then cached. DoSelectSourceDirectory raises
        /// CanExecuteChanged on this same instance, and skips that step if it has not been created
        /// yet.
        /// </summary>
        public ICommand CreateAtlasCommand
        {
            get
            {
                if (_cmdCreateAtlas == null)
                {
                    _cmdCreateAtlas = new DelegateCommand(DoCreateAtlas, CanCreateAtlas);
                }
                return _cmdCreateAtlas;
            }
        }

        #endregion  Properties

        // ---------------------------------------------------------------------
        // Public Methods
        // ---------------------------------------------------------------------
        #region Public Methods
         
        // -------------------------------------------------------------
        // Utility functions
        // -------------------------------------------------------------
        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            // Projects the mouse point onto the container's default drawing plane, with no hit
            // test involved.
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }

        public override Boolean DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            return true;
        }

        // -------------------------------------------------------------
        // Drawing methods
        // ------------------------------------------------------------          
        public override void Draw(ImageDrawingArgs e)
        {

        }

        #endregion Public Methods

        // ---------------------------------------------------------------------
        // Events
        // ---------------------------------------------------------------------
        #region Events

        public new event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is declared with new and hides the base event, so handlers attached through a
        /// DrawingModel reference do not receive these notifications.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raised to ask the view for a folder; the handler puts the chosen path in ReturnValue.
        /// </summary>
        public event EventHandler<NotificationEventArgs> SelectSourceDirectory;
        private void OnSelectSourceDirectory()
        {

        }

        #endregion Events

        // ---------------------------------------------------------------------
        // Commands
        // ---------------------------------------------------------------------
        #region Commands

        protected void DoSelectSourceDirectory(Object state)
        {
            // With no subscriber, nothing happens and SourceDirectory keeps its value.
            if (SelectSourceDirectory != null)
            {
                NotificationEventArgs e = new NotificationEventArgs();

                // Query
                SelectSourceDirectory(this, e);
                // A handler that leaves ReturnValue null, such as after a cancelled dialog, sets
                // SourceDirectory to null, which disables creation.
                this.SourceDirectory = (string)e.ReturnValue;

                // Tells bound controls to re-query CanCreateAtlas now that the folder may have
                // changed.
                if (_cmdCreateAtlas != null)
                    _cmdCreateAtlas.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// A blank or missing path disables creation. The existence check runs on every query, so a
        /// folder deleted after selection also disables it.
        /// </summary>
        protected Boolean CanCreateAtlas(Object state)
        {
            if (!string.IsNullOrWhiteSpace(SourceDirectory))
            {
                return System.IO.Directory.Exists(SourceDirectory);
            }

            return false;
        }

        protected void DoCreateAtlas(Object state)
        {
            List<string> files = new List<string>();
            // Reads only the folder's top level, because GetFiles does not descend into
            // subfolders. It takes every file regardless of extension.
            foreach (var file in System.IO.Directory.GetFiles(SourceDirectory))
            {
                files.Add(file);
            }
            NumberOfFiles = files.Count;

            var serializationAttributeDefinition = new XmlSerializer(typeof(AtlasItemDefinition));
            List<VoiMap> allMaps = new List<VoiMap>();
            foreach (var file in files)
            {

                ProgressValue++;
                AtlasItemDefinition item = null;

                // Each file is opened on its own. A file that is not a valid AtlasItemDefinition
                // throws in Deserialize and is skipped, and the using block still closes it.
                using (FileStream file_ = new FileStream(file, FileMode.Open))
                {
                    try
                    {
                        item = (AtlasItemDefinition)serializationAttributeDefinition.Deserialize(file_);
                    }
                    catch
                    {
                        continue;
                    }
                }

                // Builds the map from the item's TertiaryStructure and Volume.
                VoiMap map = new VoiMap(item.TertiaryStructure, item.Volume);
                allMaps.Add(map);
            }
            ProgressValue = 0;
            // When no file could be read, nothing is written and any existing atlas.xml stays in
            // place.
            if (allMaps.Count > 0)
            {
                VoiMapResource resource = new VoiMapResource();
                resource.Color = HighlightColor.Blue;
                foreach(var map in allMaps)
                {
                    resource.Add(map);
                    NumberOfFiles--;
                }

                string workspacePath = System.IO.Path.Combine(Environment.GetFolderPath(
                    Environment.SpecialFolder.CommonApplicationData), "Meltavex", "FMRI", "Atlas");

                if (!Directory.Exists(workspacePath))
                {
                    // CreateDirectory also creates any missing parent folders.
                    Directory.CreateDirectory(workspacePath);
                }

                workspacePath = Path.Combine(workspacePath, string.Format("{0}.xml", "atlas"));

                XmlSerializer serializationMapDefinition = new XmlSerializer(typeof(VoiMapResource));
                
                // StreamWriter creates or overwrites atlas.xml, so each run replaces the previous
                // custom atlas, which ActivationAtlas picks up on its next Initialize.
                StreamWriter writer = new StreamWriter(workspacePath);
                serializationMapDefinition.Serialize(writer, resource);
                writer.Close();

                writer = null;

            }

        }
        #endregion Commands
    }
}
