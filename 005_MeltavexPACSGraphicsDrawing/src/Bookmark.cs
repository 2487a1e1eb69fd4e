/*
 * Represents a saved position along a spline, identified by the spline's Id and a float location,
 * together with a camera transform, a snapshot bitmap, a caption and a sync number. Each setter
 * raises PropertyChanged only when the value really changes, so bound views refresh without
 * redundant events. For XML the bitmap itself is ignored and carried instead as BMP bytes through
 * ImageBytes, while BookmarkCollection and BookmarkHolder give the serializer a list type and a
 * root object to hold it.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing.Imaging;
namespace Meltavex.PACS.Graphics.Drawing {
public class Bookmark : IComparable, INotifyPropertyChanged {
    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName) {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    private Guid _spline;
    private float _location;
    private Matrix _cameraTransform;
    private System.Drawing.Bitmap _image;
    private string _text;
    /// <summary>
    /// -1 means no sync; ValidSync is true only for values of zero or more.
    /// </summary>
    private int _syncNum = -1;

    public Bookmark() { }
    /// <summary>
    /// Only the spline's Id is kept, so spline must be non-null; the bitmap reference is stored,
    /// not copied.
    /// </summary>
    public Bookmark(ISplineModel spline, float location, System.Drawing.Bitmap image, Matrix cameraTransform, string text) {
        _spline = spline.Id;
        _location = location;
        _image = image;
        _cameraTransform = cameraTransform;
        _text = text;
    }

    public float Location {
        get {
            return _location;
        }
        set {
            if (_location != value) {
                _location = value;
                OnPropertyChanged("Location");
            }
        }
    }

    public Matrix CameraTransform {
        get {
            return _cameraTransform;
        }
        set {
            if (_cameraTransform != value) {
                _cameraTransform = value;
                OnPropertyChanged("CameraTransform");
            }
        }
    }

    public Guid Spline {
        get {
            return _spline;
        }
        set {
            if (_spline != value) {
                _spline = value;
                OnPropertyChanged("Spline");
            }
        }
    }

    [XmlIgnore]
    public System.Drawing.Bitmap Image {
        get {
            return _image;
        }
        set {
            if (_image != value) {
                _image = value;
                OnPropertyChanged("Image");
            }
        }
    }
    [XmlElement("ImageBytes")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public byte[] ImageBytes {
        // Encodes Image as BMP on every read; returns null when there is no image or when encoding
        // throws.
        get {
            if (Image == null) {
                return null;
            }
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            try {
                Image.Save(ms, ImageFormat.Bmp);
                return ms.ToArray();
            } catch (Exception) {
                return null;
            } finally {
                if (null != ms) {
                    ms.Dispose();
                }
            }
        }
        // Null clears Image; otherwise a new Bitmap is decoded from the bytes and assigned through
        // Image, which raises PropertyChanged.
        set {
            if (value == null) {
                Image = null;
                return;
            }
            MemoryStream ms = new MemoryStream(value);
            Image = new System.Drawing.Bitmap(ms);
        }
    }

    public string Text {
        get {
            return _text;
        }
        set {
            if (_text != value) {
                _text = value;
                OnPropertyChanged("Text");
            }
        }
    }

    public int SyncNum {
        get {
            return _syncNum;
        }
        set {
            if (_syncNum != value) {
                // True when the new value crosses the zero boundary, meaning ValidSync changes
                // too: going from -1 to 3 raises both SyncNum and ValidSync, while 3 to 5 raises
                // only SyncNum.
                bool a = (value < 0) ^ (_syncNum < 0);
                _syncNum = value;
                OnPropertyChanged("SyncNum");
                if (a) {
                    OnPropertyChanged("ValidSync");
                }
            }
        }
    }

    public bool ValidSync {
        get {
            return SyncNum >= 0;
        }
    }

    public override string ToString() {
        return Text;
    }

    /// <summary>
    /// Bookmarks on the same spline order by Location ascending, with equal locations giving 0;
    /// bookmarks on different splines also order by Location but never return 0, a tie yielding 1.
    /// obj must be a Bookmark or the cast throws.
    /// </summary>
    public int CompareTo(object obj) {
        Bookmark tempB = (Bookmark)obj;
        if (Spline != tempB.Spline) {
            if (Location < tempB.Location) {
                return -1;
            } else {
                return 1;
            }
        }
        if (Location < tempB.Location) {
            return -1;
        }
        if (Location > tempB.Location) {
            return 1;
        }
        return 0;

    }
}
public class BookmarkCollection : List<Bookmark> {
    public BookmarkCollection() { }
}
public class BookmarkHolder {
    public BookmarkCollection Bookmarks { get; set; }
    public BookmarkHolder() { }
}
}
