using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.DicomEditor;
using Meltavex.Pacs.ViewerDicomImaging;
using Xunit;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.DicomEditor
{
    /// <summary>
    /// DicomEditor's jobs, through its MainForm started on a file after the plug-in host is
    /// initialized, as its Main does.
    /// </summary>
    [Collection("WinForms")]
    public class DicomEditorTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dcm");

        public void Dispose()
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>A 16 by 16 gradient, 12 bits stored, with a patient name.</summary>
        internal static void WriteImage(string path)
        {
            var file = new DicomFile();
            file.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
            file.MetaData.MediaStorageSopClassUid = WellKnownASNs.SecondaryCaptureImageStorage;
            file.MetaData.MediaStorageSopInstanceUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
            var data = file.DataSet;
            data.Add(new Element(Tags.SopClassUid, VR.UI, WellKnownASNs.SecondaryCaptureImageStorage.ToString()));
            data.Add(new Element(Tags.SopInstanceUid, VR.UI, file.MetaData.MediaStorageSopInstanceUid.ToString()));
            data.Add(new Element(Tags.PatientsName, VR.PN, "Doe^John"));
            data.Add(new Element(Tags.SamplesPerPixel, VR.US, (ushort)1));
            data.Add(new Element(Tags.PhotometricInterpretation, VR.CS, "MONOCHROME2"));
            data.Add(new Element(Tags.Rows, VR.US, (ushort)16));
            data.Add(new Element(Tags.Columns, VR.US, (ushort)16));
            data.Add(new Element(Tags.BitsAllocated, VR.US, (ushort)16));
            data.Add(new Element(Tags.BitsStored, VR.US, (ushort)12));
            data.Add(new Element(Tags.HighBit, VR.US, (ushort)11));
            data.Add(new Element(Tags.PixelRepresentation, VR.US, (ushort)0));
            var pixels = new byte[16 * 16 * 2];
            for (int i = 0; i < 16 * 16; i++)
                BitConverter.GetBytes((ushort)(i * 16)).CopyTo(pixels, i * 2);
            data.Add(new Element(Tags.PixelData, VR.OW, new MemoryStream(pixels)));
            file.SaveAs(path);
        }

        private static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void OpenedImageListsItsElementsAndADeletedElementIsGoneFromTheSavedFile()
        {
            WriteImage(path);
            new PacsApplication(new DicomEditorDefinition()).Initialize();
            using (var form = new global::DicomEditor.MainForm(path))
            {
                form.Show();
                var list = Field<ListView>(form, "_listElements");
                var watch = Stopwatch.StartNew();
                while ((list.Items.Count == 0 || form.Cursor != Cursors.Default) && watch.Elapsed < TimeSpan.FromSeconds(20))
                    Application.DoEvents();

                var names = list.Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToList();
                Assert.Contains(names, r => r[1] == "0010,0010" && r[3] == "Doe^John");

                var view = Field<DicomImageView[]>(form, "_imageViews").Single();
                Assert.Equal(16, view.DicomImage.Width);

                view.DicomImage.Remove(ImageDicomFileDocumentViewModel.Tag.PATIENT_NAME);
                form.GetType().GetMethod("OnFileSave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                form.Close();
            }

            Assert.Null(DicomFile.FromFile(path).DataSet.Get(Tags.PatientsName));
        }
    }
}
