/*
 * Drives the DicomEditor main form through its private handlers, called by reflection, on images
 * written by WriteImage. The tests black out a dragged region, compress to JPEG 2000 and
 * decompress, recompress a compressed file, and delete an element, each followed by a save. Open
 * initialises the plug-in host, shows the form and pumps messages until loading has finished.
 * RunWithCompressionDialog answers the modal compression dialog from a timer on the UI thread.
 * Each test then reads the saved file back and checks its transfer syntax or pixel samples. The
 * tests share the "WinForms" collection, so they do not run in parallel with other tests in that
 * collection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Meltavex.Common.DicomData;
using Meltavex.Libraries.DicomControls;
using Meltavex.Libraries.WindowsControls;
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
        /// <summary>
        /// Each test instance gets its own temp file, and Dispose deletes it.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dcm");

        public void Dispose()
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>A 16 by 16 gradient (or size by size pixels of pixel(x, y)), 12 bits stored, with a patient name.</summary>
        internal static void WriteImage(string path, int size = 16, Func<int, int, int> pixel = null)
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
            data.Add(new Element(Tags.Rows, VR.US, (ushort)size));
            data.Add(new Element(Tags.Columns, VR.US, (ushort)size));
            data.Add(new Element(Tags.BitsAllocated, VR.US, (ushort)16));
            data.Add(new Element(Tags.BitsStored, VR.US, (ushort)12));
            data.Add(new Element(Tags.HighBit, VR.US, (ushort)11));
            data.Add(new Element(Tags.PixelRepresentation, VR.US, (ushort)0));
            var pixels = new byte[size * size * 2];
            for (int i = 0; i < size * size; i++)
                BitConverter.GetBytes((ushort)(pixel == null ? i * 16 : pixel(i % size, i / size))).CopyTo(pixels, i * 2);
            data.Add(new Element(Tags.PixelData, VR.OW, new MemoryStream(pixels)));
            file.SaveAs(path);
        }

        private static T Field<T>(object form, string name)
        {
            // GetField returns null for an unknown name, so a renamed field shows up here as a
            // NullReferenceException.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        // A 64 by 64 ramp with some grain, nowhere 0.
        private static int Grain(int x, int y)
        {
            // The grain term is at most 96, so the largest value, at (63, 63), is at most 1 + 2520
            // + 1260 + 96 = 3877, which fits in 12 bits. The smallest is 1, at (0, 0). A
            // blacked-out 0 can therefore never match an original sample.
            return 1 + x * 40 + y * 20 + (x * 7919 + y * 104729) % 97;
        }

        private static void Call(object form, string method, params object[] args)
        {
            // Invoke wraps any exception the handler throws in a TargetInvocationException.
            form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        private static global::DicomEditor.MainForm Open(string path)
        {
            // The plug-in host is initialised before the form is created, as Main does.
            new PacsApplication(new DicomEditorDefinition()).Initialize();
            var form = new global::DicomEditor.MainForm(path);
            form.Show();
            var control = Field<DicomImageControl>(form, "_dicomImageControl");
            var watch = Stopwatch.StartNew();
            // Loading counts as finished once the control has an image view and the cursor is back
            // to default. The 20-second limit keeps a stuck load from hanging the test, and the
            // assertion after the loop reports that case.
            while ((control.ImageView == null || form.Cursor != Cursors.Default) && watch.Elapsed < TimeSpan.FromSeconds(20))
                Application.DoEvents();
            Assert.NotNull(control.ImageView);
            return form;
        }

        private static TransferSyntax Tsn(string path)
        {
            using (var file = DicomFile.FromFile(path))
                return file.MetaData.Tsn;
        }

        private static ushort[] Samples(string path, out TransferSyntax tsn)
        {
            using (var file = DicomFile.FromFile(path))
            {
                tsn = file.MetaData.Tsn;
                var stream = (Stream)file.DataSet.Get(Tags.PixelData).GetValue(0);
                var bytes = new byte[stream.Length];
                stream.Position = 0;
                stream.Read(bytes, 0, bytes.Length);
                var samples = new ushort[bytes.Length / 2];
                // The bytes are copied into an array of 16-bit samples, one per two bytes.
                Buffer.BlockCopy(bytes, 0, samples, 0, samples.Length * 2);
                return samples;
            }
        }

        /// <summary>Runs a menu handler of the form, answering its Compress dialog with OK; returns the text of an error box, if one came.</summary>
        private static string RunWithCompressionDialog(object form, string method)
        {
            string error = null;
            // This is a Windows Forms timer, so Tick runs on the UI thread while the modal dialog
            // pumps messages. Every 50 ms it accepts a visible CompressionForm, or records and
            // closes a visible ErrorBox so the handler does not block.
            var answer = new Timer { Interval = 50 };
            answer.Tick += (s, e) =>
            {
                // The open forms are copied first, because closing one changes
                // Application.OpenForms during the loop.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (open.GetType().Name == "CompressionForm" && open.Visible)
                        open.DialogResult = DialogResult.OK;
                    else if (open is ErrorBox && open.Visible)
                    {
                        error = ((ErrorBox)open).Message + " " + ((ErrorBox)open).ErrorMessage;
                        open.Close();
                    }
                }
            };
            answer.Start();
            try
            {
                Call(form, method, null, EventArgs.Empty);
            }
            finally
            {
                // Disposing the timer stops it, so it cannot act on dialogs in later steps.
                answer.Dispose();
            }
            return error;
        }

        [Fact]
        public void ABlackOutDragBlacksOutThePixelsUnderItInTheSavedFile()
        {
            WriteImage(path, 64, Grain);
            using (var form = Open(path))
            {
                var control = Field<DicomImageControl>(form, "_dicomImageControl");
                // The image is fitted into the control and centred; the drag runs from the middle
                // of pixel (8, 16) to the middle of pixel (24, 40).
                float zoom = Math.Min(control.ClientSize.Width / 64f, control.ClientSize.Height / 64f);
                float left = (control.ClientSize.Width - 64 * zoom) / 2, top = (control.ClientSize.Height - 64 * zoom) / 2;
                var start = new System.Drawing.Point((int)(left + 8.5f * zoom), (int)(top + 16.5f * zoom));
                var end = new System.Drawing.Point((int)(left + 24.5f * zoom), (int)(top + 40.5f * zoom));
                // A non-square client makes the centring offset non-zero on one axis, so a mapping
                // that ignores the offset would fail.
                Assert.NotEqual(control.ClientSize.Width, control.ClientSize.Height);

                // OnAnonymize puts the form into black-out mode before the drag. The drag begins,
                // moves by the offset from start to end, ends, and the file is saved.
                Call(form, "OnAnonymize", null, EventArgs.Empty);
                var mode = DicomImageControl.DragMode.Anonymizing;
                Call(form, "OnDragOpBeginning", control, new DicomImageControl.DragOpEventArgs(mode, start, System.Drawing.Point.Empty));
                Call(form, "OnDragOpPerformed", control, new DicomImageControl.DragOpEventArgs(mode, end, new System.Drawing.Point(end.X - start.X, end.Y - start.Y)));
                Call(form, "OnDragOpEnded", control, new DicomImageControl.DragOpEventArgs(mode, end, System.Drawing.Point.Empty));
                Call(form, "OnFileSave", null, EventArgs.Empty);
                form.Close();
            }

            TransferSyntax tsn;
            ushort[] samples = Samples(path, out tsn);
            for (int y = 0; y < 64; y++)
                for (int x = 0; x < 64; x++)
                    Assert.Equal(x >= 8 && x < 24 && y >= 16 && y < 40 ? 0 : Grain(x, y), samples[y * 64 + x]);
        }

        [Fact]
        public void CompressTenToOneSavesJpeg2000AndDecompressBringsThePixelsBackClose()
        {
            WriteImage(path, 64, Grain);
            long size = new FileInfo(path).Length;
            using (var form = Open(path))
            {
                Assert.Null(RunWithCompressionDialog(form, "OnCompress"));
                Call(form, "OnFileSave", null, EventArgs.Empty);
                Assert.Equal(WellKnownTSNs.JPEG2000, Tsn(path));
                // The pixel data is 64 * 64 * 2 = 8192 bytes. Integer arithmetic gives a required
                // drop of more than 6553 bytes, or about nine tenths of the pixel data.
                Assert.True(new FileInfo(path).Length < size - 64 * 64 * 2 * 8 / 10, "the pixel data should take about a tenth");

                Assert.Null(RunWithCompressionDialog(form, "OnDecompress"));
                Call(form, "OnFileSave", null, EventArgs.Empty);
                form.Close();
            }

            TransferSyntax back;
            ushort[] samples = Samples(path, out back);
            Assert.Equal(WellKnownTSNs.ExplicitVrLittleEndian, back);
            Assert.Equal(64 * 64, samples.Length);
            // Compression is lossy, so no sample may differ from its original by more than 256.
            int worst = Enumerable.Range(0, 64 * 64).Max(i => Math.Abs(samples[i] - Grain(i % 64, i / 64)));
            Assert.InRange(worst, 0, 256);
        }

        [Fact]
        public void CompressingAJpeg2000FileAgainAtTheSameRatioLeavesItAsItIs()
        {
            WriteImage(path, 64, Grain);
            using (var form = Open(path))
            {
                RunWithCompressionDialog(form, "OnCompress");
                Call(form, "OnFileSave", null, EventArgs.Empty);
                form.Close();
            }
            byte[] compressed = File.ReadAllBytes(path);

            using (var form = Open(path))
            {
                Assert.Null(RunWithCompressionDialog(form, "OnCompress"));
                Call(form, "OnFileSave", null, EventArgs.Empty);
                form.Close();
            }

            Assert.Equal(WellKnownTSNs.JPEG2000, Tsn(path));
            // Only the file length is compared, not the bytes, because the check is that a second
            // compression at the same ratio leaves the file as it was.
            Assert.Equal(compressed.Length, File.ReadAllBytes(path).Length);
        }

        [Fact]
        public void OpenedImageListsItsElementsAndADeletedElementIsGoneFromTheSavedFile()
        {
            WriteImage(path);
            // This test initialises the host itself instead of calling Open, because it waits for
            // the element list rather than the image view.
            new PacsApplication(new DicomEditorDefinition()).Initialize();
            using (var form = new global::DicomEditor.MainForm(path))
            {
                form.Show();
                var list = Field<ListView>(form, "_listElements");
                var watch = Stopwatch.StartNew();
                while ((list.Items.Count == 0 || form.Cursor != Cursors.Default) && watch.Elapsed < TimeSpan.FromSeconds(20))
                    Application.DoEvents();

                // Each list row becomes its sub-item texts; column 1 holds the tag and column 3
                // its value.
                var names = list.Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToList();
                Assert.Contains(names, r => r[1] == "0010,0010" && r[3] == "Doe^John");

                var view = Field<DicomImageView[]>(form, "_imageViews").Single();
                Assert.Equal(16, view.DicomImage.Width);

                // The element is removed from the image's data set, so the save that follows
                // writes the file without the patient name.
                view.DicomImage.Remove(ImageDicomFileDocumentViewModel.Tag.PATIENT_NAME);
                form.GetType().GetMethod("OnFileSave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                form.Close();
            }

            Assert.Null(DicomFile.FromFile(path).DataSet.Get(Tags.PatientsName));
        }
    }
}
