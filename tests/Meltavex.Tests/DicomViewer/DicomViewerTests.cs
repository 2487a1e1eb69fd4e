/*
 * Tests the DicomViewer program end to end. Each test writes a small DICOM file to its own temp
 * path, starts MainForm on that path, and pumps Windows messages until the element list has rows
 * and the cursor is back to default. It then reads the list's rows, or the form's private fields,
 * by reflection. WriteFile must run before Open, because the form loads whatever file sits at the
 * path given to its constructor. Dispose deletes the file after every test. In each row, column 1
 * holds the "gggg,eeee" tag, column 2 the VR and column 3 the value.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Meltavex.Common.DicomData;
using Meltavex.Libraries.WindowsControls;
using Xunit;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.DicomViewer
{
    /// <summary>
    /// DicomViewer's jobs, through its MainForm started on a file as the command line does.
    /// </summary>
    [Collection("WinForms")]
    public class DicomViewerTests : IDisposable
    {
        /// <summary>
        /// Group 0009, element 1010. An odd group number makes this a private tag under the DICOM
        /// standard, and the first test expects the viewer to list it only after the custom-tags
        /// menu item is clicked.
        /// </summary>
        private const uint PrivateTag = 0x00091010;
        /// <summary>
        /// Guid "N" format gives 32 hex digits with no dashes. xUnit builds a new instance for each
        /// test, so every test gets a file of its own.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dcm");

        public void Dispose()
        {
            // A test that fails before WriteFile leaves no file, so the check keeps Dispose from
            // throwing.
            if (File.Exists(path))
                File.Delete(path);
        }

        private void WriteFile()
        {
            var file = new DicomFile();
            file.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
            file.MetaData.MediaStorageSopClassUid = WellKnownASNs.SecondaryCaptureImageStorage;
            file.MetaData.MediaStorageSopInstanceUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
            file.DataSet.Add(new Element(Tags.PatientsName, VR.PN, "Doe^John"));
            file.DataSet.Add(new Element(PrivateTag, VR.LO, "custom"));
            var sequence = new Element(Tags.ProcedureCodeSequence, VR.SQ);
            // The 0 and 1 arguments keep the two CodeValue elements apart inside the sequence; the
            // drill-down test expects both, as "T-1" then "T-2".
            sequence.Add(new Element(Tags.CodeValue, 0, VR.SH, "T-1"));
            sequence.Add(new Element(Tags.CodeValue, 1, VR.SH, "T-2"));
            file.DataSet.Add(sequence);
            file.SaveAs(path);
        }

        private static T Field<T>(object form, string name)
        {
            // A renamed field makes GetField return null, and the GetValue call then throws
            // instead of returning a default.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>Pumps messages until the condition holds, as the program's own loop would.</summary>
        private static void PumpUntil(Func<bool> condition)
        {
            // DoEvents runs queued messages on this thread, so the form's loading can go on while
            // the test waits. After 20 seconds the loop stops and the final assert fails the test
            // rather than letting it hang.
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20))
                Application.DoEvents();
            Assert.True(condition());
        }

        private static string[] Row(ListViewItem item)
        {
            // The first sub-item is the item's own text, so index 0 is the item's first column and
            // the rest follow in column order.
            return item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
        }

        private global::DicomViewer.MainForm Open(out ListView list)
        {
            var form = new global::DicomViewer.MainForm(path);
            form.Show();
            // The list is copied into the local shown because an out parameter cannot be captured
            // by a lambda.
            var shown = list = Field<ListView>(form, "m_listElements");
            // The wait needs both conditions, so rows are read only once the form has some rows
            // and no longer shows a non-default cursor.
            PumpUntil(() => shown.Items.Count > 0 && form.Cursor == Cursors.Default);
            return form;
        }

        [Fact]
        public void OpenedFileListsItsElementsAndShowsCustomTagsOnlyWhenAsked()
        {
            WriteFile();
            ListView list;
            using (var form = Open(out list))
            {
                var rows = list.Items.Cast<ListViewItem>().Select(Row).ToList();
                Assert.Contains(rows, r => r[1] == "0010,0010" && r[2] == "PN" && r[3] == "Doe^John");
                // 0002,0010 is the file meta Transfer Syntax UID, so meta elements are listed
                // alongside the data set.
                Assert.Contains(rows, r => r[1] == "0002,0010");
                Assert.DoesNotContain(rows, r => r[1] == "0009,1010");

                // PerformClick raises the menu item's Click as a user choice would. The list is
                // rebuilt through messages, so the test pumps again before looking for the private
                // row.
                Field<MenuItem>(form, "m_menuItemViewCustom").PerformClick();
                PumpUntil(() => list.Items.Cast<ListViewItem>().Any(i => Row(i)[1] == "0009,1010"));
                // For the private tag, the first column shows the tag as eight hex digits with no
                // comma.
                Assert.Equal("00091010", list.Items.Cast<ListViewItem>().Select(Row).First(r => r[1] == "0009,1010")[0]);
                form.Close();
            }
        }

        [Fact]
        public void UidsShowByTheirNamesAndExportLinesCarryTagVrNameAndValue()
        {
            WriteFile();
            ListView list;
            using (var form = Open(out list))
            {
                var sopClass = list.Items.Cast<ListViewItem>().First(i => Row(i)[1] == "0002,0002");
                // The value must equal the well-known entry's own text and differ from the plain
                // Uid's text; that difference is how the test tells a named UID from a bare one.
                Assert.Equal(WellKnownASNs.SecondaryCaptureImageStorage.ToString(), Row(sopClass)[3]);
                Assert.NotEqual(((Uid)WellKnownASNs.SecondaryCaptureImageStorage).ToString(), Row(sopClass)[3]);

                var name = list.Items.Cast<ListViewItem>().First(i => Row(i)[1] == "0010,0010");
                // ToExportLine is looked up on the item's runtime type, so each list item is a
                // ListViewItem subclass. The expected line is tag, VR, first column and value,
                // joined by tabs.
                string line = (string)name.GetType().GetMethod("ToExportLine").Invoke(name, null);
                Assert.Equal("0010,0010\tPN\t" + Row(name)[0] + "\tDoe^John", line);
                form.Close();
            }
        }

        [Fact]
        public void SequenceDrillDownListsEachItemsElementsOneLevelDeeper()
        {
            WriteFile();
            ListView list;
            using (var form = Open(out list))
            {
                // Each row's Tag carries its Element. Handing the sequence element to an
                // ElementView as DataContext makes that view build a list of its own as
                // Controls[0].
                var sequence = (Element)list.Items.Cast<ListViewItem>().First(i => Row(i)[1] == "0008,1032").Tag;
                using (var view = new global::DicomViewer.ElementView { DataContext = sequence })
                {
                    var rows = ((ListView)view.Controls[0]).Items.Cast<ListViewItem>().Select(Row).ToList();
                    // Three rows: the first is skipped below, and the other two are the CodeValue
                    // values, each marked ">" in the first column.
                    Assert.Equal(3, rows.Count);
                    Assert.Equal(new[] { "T-1", "T-2" }, rows.Skip(1).Select(r => r[3]));
                    Assert.All(rows.Skip(1), r => Assert.StartsWith(">", r[0]));
                }
                form.Close();
            }
        }

        [Fact]
        public void ClosingTheWindowSavesItsSizeForTheNextStart()
        {
            WriteFile();
            ListView list;
            using (var form = Open(out list))
            {
                // The size is set just before Close, so it is the last size the form sees when it
                // saves WindowPreferences.
                form.Size = new System.Drawing.Size(640, 480);
                form.Close();
            }
            // Properties.Settings is internal to the program: reach its Default instance by name.
            var settings = (System.Configuration.ApplicationSettingsBase)typeof(global::DicomViewer.MainForm).Assembly
                .GetType("DicomViewer.Properties.Settings").GetProperty("Default").GetValue(null);
            // Reload re-reads the settings from persistent storage, so the assert checks what was
            // written on close rather than a value still held in memory.
            settings.Reload();
            Assert.Equal(new System.Drawing.Size(640, 480), ((global::DicomViewer.WindowPreferences)settings["WindowPreferences"]).Size);
        }

        [Fact]
        public void AFileThatIsNotDicomIsReportedInAnErrorBoxAndListsNothing()
        {
            File.WriteAllText(path, "not a DICOM file");
            string reported = null;
            // A Windows Forms Timer ticks on this thread's message loop. It fires during
            // PumpUntil's DoEvents calls, and also inside any modal loop the error box may run.
            var closer = new Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.OfType<ErrorBox>().FirstOrDefault();
                if (box != null)
                {
                    // The box's Text is kept before the box is closed; a non-null reported value
                    // is what lets PumpUntil finish.
                    reported = box.Text;
                    box.Close();
                }
            };
            closer.Start();
            try
            {
                var form = new global::DicomViewer.MainForm(path);
                form.Show();
                PumpUntil(() => reported != null && form.Cursor == Cursors.Default);
                Assert.Empty(Field<ListView>(form, "m_listElements").Items);
                form.Close();
                form.Dispose();
            }
            finally
            {
                // The finally block stops the timer even when an assert or the form throws, so it
                // cannot tick into later tests.
                closer.Dispose();
            }
        }
    }
}
