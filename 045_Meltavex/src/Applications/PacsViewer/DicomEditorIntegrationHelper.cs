using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Hands images to the DICOM editor: they are written as DICOM files into a new folder, and
	/// the editor (DicomEditor.exe beside this program) is started on that folder.
	/// </summary>
	internal static class DicomEditorIntegrationHelper
	{
		internal const string DicomEditorFileName = "DicomEditor.exe";

		public static void ExportToDicomEditor(IEnumerable<ImageDocumentViewModel> imageDocuments)
		{
			try
			{
				string editor = Path.Combine(Application.StartupPath, DicomEditorFileName);
				if (!File.Exists(editor))
				{
					App.Instance.ShowMessage(Strings.CantFindDicomEditor);
					return;
				}

				string folder = Path.Combine(Path.GetTempPath(), "DicomEditor", Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(folder);
				int index = 0;
				foreach (ImageDocumentViewModel imageDocument in imageDocuments)
					imageDocument.ImageView.DicomImage.SaveAs(Path.Combine(folder, string.Format("IM{0:D4}.dcm", index++)));

				Process.Start(editor, "\"" + folder + "\"");
			}
			catch (Exception ex)
			{
				App.Instance.ShowError(null, Strings.UnableToExportFilesToDicomEditor, exceptionToRethrow: ex);
			}
		}
	}
}
