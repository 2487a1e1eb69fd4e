// Stand-in for IMAPI2's file-system image (MsftFileSystemImage, the coclass of IFileSystemImage) and its
// tree (IFsiItem, IFsiFileItem, IFsiDirectoryItem) and result (IFileSystemImageResult). The tree is kept
// here; CreateResultImage hands it on to the DiscUtils.Iso9660 package's CDBuilder, which writes a real
// ISO 9660 image (with Joliet names when asked) to a temporary file, which the result hands out as a
// COM stream opened by shlwapi's SHCreateStreamOnFile (off Windows: the stand-in in stubs/shlwapi).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using DiscUtils.Iso9660;

namespace IMAPI2.Interop
{
    [ComImport]
    [Guid("2C941FE1-975B-59BE-A960-9A2A262853A5")]
    [CoClass(typeof(MsftFileSystemImageClass))]
    public interface MsftFileSystemImage : DFileSystemImage_Event
    {
        FsiFileSystems FileSystemsToCreate { get; set; }
        string VolumeName { get; set; }
        int FreeMediaBlocks { get; set; }
        IFsiDirectoryItem Root { get; }
        void ChooseImageDefaultsForMediaType(IMAPI_MEDIA_PHYSICAL_TYPE value);
        IFileSystemImageResult CreateResultImage();
    }

    [ComImport]
    [Guid("2C941FD8-975B-59BE-A960-9A2A262853A5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFileSystemImageResult
    {
        IStream ImageStream { get; }
    }

    [ComImport]
    [Guid("2C941FD9-975B-59BE-A960-9A2A262853A5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFsiItem
    {
        string Name { get; }
        string FullPath { get; }
    }

    [ComImport]
    [Guid("2C941FDB-975B-59BE-A960-9A2A262853A5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFsiFileItem : IFsiItem
    {
        IStream Data { get; }
    }

    [ComImport]
    [Guid("2C941FDC-975B-59BE-A960-9A2A262853A5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFsiDirectoryItem : IFsiItem, IEnumerable
    {
        void AddFile(string path, IStream fileData);
        void AddTree(string sourceDirectory, bool includeBaseDirectory);
    }

    public class MsftFileSystemImageClass : MsftFileSystemImage
    {
        private readonly FsiDirectoryItem _root = new FsiDirectoryItem("", "\\");

        public event DFileSystemImage_EventHandler Update;

        public MsftFileSystemImageClass()
        {
            FileSystemsToCreate = FsiFileSystems.FsiFileSystemISO9660 | FsiFileSystems.FsiFileSystemJoliet;
        }

        public FsiFileSystems FileSystemsToCreate { get; set; }

        public string VolumeName { get; set; }

        /// <summary>Zero: no media chosen, so no limit.</summary>
        public int FreeMediaBlocks { get; set; }

        public IFsiDirectoryItem Root
        {
            get { return _root; }
        }

        /// <summary>Free 2048-byte blocks of an empty disc of the type; a hard disk has no limit.</summary>
        public void ChooseImageDefaultsForMediaType(IMAPI_MEDIA_PHYSICAL_TYPE value)
        {
            switch (value)
            {
                case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_CDR:
                case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_CDRW:
                    FreeMediaBlocks = 359847;
                    break;
                case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSR:
                case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSRW:
                case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDDASHR:
                case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDDASHRW:
                case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDRAM:
                    FreeMediaBlocks = 2295104;
                    break;
                // Dual-layer DVD, Blu-ray, HD DVD and every other type get zero here, meaning no
                // limit; IMAPI2 sets a block count for each recordable type.
                default:
                    FreeMediaBlocks = 0;
                    break;
            }
            FileSystemsToCreate = FsiFileSystems.FsiFileSystemISO9660 | FsiFileSystems.FsiFileSystemJoliet;
        }

        /// <summary>
        /// FreeMediaBlocks is never checked in this stub, so an image of any size is built; IMAPI2
        /// fails when the content passes that limit.
        /// </summary>
        public IFileSystemImageResult CreateResultImage()
        {
            CDBuilder builder = new CDBuilder();
            builder.UseJoliet = (FileSystemsToCreate & FsiFileSystems.FsiFileSystemJoliet) != 0;
            if (!string.IsNullOrEmpty(VolumeName))
                builder.VolumeIdentifier = VolumeName;
            AddToBuilder(builder, _root);

            string imageFile = Path.GetTempFileName();
            builder.Build(imageFile);
            IStream imageStream;
            uint result = SHCreateStreamOnFile(imageFile, 0 /* STGM_READ */, out imageStream);
            File.Delete(imageFile);
            if (result != 0)
                throw new COMException("The image file cannot be opened", (int)result);
            return new FileSystemImageResult(imageStream);
        }

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern uint SHCreateStreamOnFile(string pszFile, uint grfMode, out IStream ppstm);

        private void AddToBuilder(CDBuilder builder, FsiDirectoryItem directory)
        {
            foreach (IFsiItem item in directory)
            {
                string path = item.FullPath.TrimStart('\\');
                FsiDirectoryItem subDirectory = item as FsiDirectoryItem;
                if (subDirectory != null)
                {
                    builder.AddDirectory(path);
                    AddToBuilder(builder, subDirectory);
                    continue;
                }

                FsiFileItem file = (FsiFileItem)item;
                // Raised once per file before it is added, with both sector counts zero; IMAPI2
                // raises it as sectors are copied, with real counts.
                if (Update != null)
                    Update(this, item.FullPath, 0, 0);
                // A file added by stream must carry an AStream, or the cast below throws; IMAPI2
                // reads any IStream.
                if (file.SourcePath != null)
                    builder.AddFile(path, file.SourcePath);
                else
                    builder.AddFile(path, ((AStream)file.Data).BaseStream);
            }
        }

        private class FileSystemImageResult : IFileSystemImageResult
        {
            public FileSystemImageResult(IStream imageStream)
            {
                ImageStream = imageStream;
            }

            public IStream ImageStream { get; private set; }
        }
    }

    internal class FsiFileItem : IFsiFileItem
    {
        private IStream _data;

        public FsiFileItem(string name, string fullPath, string sourcePath, IStream data)
        {
            Name = name;
            FullPath = fullPath;
            SourcePath = sourcePath;
            _data = data;
        }

        public string Name { get; private set; }

        public string FullPath { get; private set; }

        /// <summary>The file on disk that AddTree named; null for a file added by its stream.</summary>
        public string SourcePath { get; private set; }

        public IStream Data
        {
            get { return _data ?? (_data = AStream.ToIStream(File.OpenRead(SourcePath))); }
        }
    }

    internal class FsiDirectoryItem : IFsiDirectoryItem
    {
        private readonly List<IFsiItem> _items = new List<IFsiItem>();

        public FsiDirectoryItem(string name, string fullPath)
        {
            Name = name;
            FullPath = fullPath;
        }

        public string Name { get; private set; }

        public string FullPath { get; private set; }

        public void AddFile(string path, IStream fileData)
        {
            // A name already in this directory is not checked here; IMAPI2 rejects a duplicate
            // name.
            _items.Add(new FsiFileItem(path, ChildPath(path), null, fileData));
        }

        public void AddTree(string sourceDirectory, bool includeBaseDirectory)
        {
            FsiDirectoryItem target = this;
            if (includeBaseDirectory)
            {
                string name = Path.GetFileName(sourceDirectory.TrimEnd(Path.DirectorySeparatorChar, '\\'));
                target = new FsiDirectoryItem(name, ChildPath(name));
                _items.Add(target);
            }

            foreach (string directory in Directory.GetDirectories(sourceDirectory))
            {
                target.AddTree(directory, true);
            }

            foreach (string file in Directory.GetFiles(sourceDirectory))
            {
                string name = Path.GetFileName(file);
                target._items.Add(new FsiFileItem(name, target.ChildPath(name), file, null));
            }
        }

        private string ChildPath(string name)
        {
            return FullPath.TrimEnd('\\') + "\\" + name;
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
