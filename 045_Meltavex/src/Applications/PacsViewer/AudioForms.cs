/*
 * Keeps at most one voice annotation form open at a time through a static field, creating it
 * either for recording or for playing back a file with recorded mouse positions. Both creators
 * refuse to start while a form is still tracked, place the new form using the active light box's
 * dialog preferences, and hook its Closed and AudioFormFinished events. Closing saves the form's
 * location and clears the field, which lets the next session start; a finish that is not canceled
 * closes the tracked form.
 */
using System;
using System.Windows.Forms;

using Meltavex.Pacs.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Common.Multimedia;
using Meltavex.Libraries.Viewer.Extensions.Audio;

namespace Meltavex.Applications.PacsViewer
{
	public class AudioForms
	{
		/// <summary>
		/// Non-null from creation until the Closed handler runs.
		/// </summary>
		private static AudioForm Instance;

		public static VoiceAnnotationForm CreateForRecordingAnnotation(Control parentControl, ConvertClientCoordsHandler coordConversionDelegate)
		{
			CheckForExistingSessions();

			VoiceAnnotationForm newAudioForm = new VoiceAnnotationForm(parentControl, coordConversionDelegate);
			LightBox lightBox = CommandProcessor.ActiveLightBox;
			if (lightBox != null)
			{
				// Preferences are indexed by the light box instance number, so each light box
				// keeps its own position for this form.
				IDialogPreferenceProvider provider = App.Instance.Preferences.General.StudyFormPreferenceList[lightBox.InstanceNumber];
				DialogPreferences prefs = provider.GetPreferences(newAudioForm);
				newAudioForm.Location = prefs.GetLocation(newAudioForm.Size, lightBox);
			}
			newAudioForm.Closed += OnAudioFormClosed;
			newAudioForm.AudioFormFinished += OnAudioFormFinished;
			newAudioForm.ShowForRecording();
			newAudioForm.SupportsCompression = false;

			Instance = newAudioForm;
			return newAudioForm;
		}

		public static VoiceAnnotationForm CreateForPlayingAnnotation(Control parentControl, string fileName, AudioAndMousePosition[] positions)
		{
			CheckForExistingSessions();
			VoiceAnnotationForm newAudioForm = new VoiceAnnotationForm(parentControl, positions);
			LightBox lightBox = CommandProcessor.ActiveLightBox;
			if (lightBox != null)
			{
				IDialogPreferenceProvider provider = App.Instance.Preferences.General.StudyFormPreferenceList[lightBox.InstanceNumber];
				DialogPreferences prefs = provider.GetPreferences(newAudioForm);
				newAudioForm.Location = prefs.GetLocation(newAudioForm.Size, lightBox);
			}
			newAudioForm.Closed += OnAudioFormClosed;
			newAudioForm.AudioFormFinished += OnAudioFormFinished;
			newAudioForm.ShowForPlaying(fileName);

			Instance = newAudioForm;
			return newAudioForm;
		}

		public static AudioForm Current
		{
			get { return Instance; }
		}

		private static void OnAudioFormClosed(object sender, EventArgs args)
		{
			LightBox lightBox = CommandProcessor.ActiveLightBox;
			if (lightBox != null)
			{
				Form form = sender as Form;
				if (form != null)
				{
					IDialogPreferenceProvider provider = App.Instance.Preferences.General.StudyFormPreferenceList[lightBox.InstanceNumber];
					DialogPreferences prefs = provider.GetPreferences(form);
					prefs.SetLocation(form.Location, lightBox);
				}
			}
			// Cleared even when no light box is active, so a closed form never blocks the next
			// session.
			Instance = null;
		}

		private static void OnAudioFormFinished(object sender, AudioFormFinishedEventArgs args)
		{
			if (args.Canceled)
				return;

			// Closing raises Closed, whose handler saves the location and clears Instance.
			if (Instance != null)
				Instance.Close();
		}

		private static void CheckForExistingSessions()
		{
			if (Instance != null)
				throw new InvalidOperationException(Strings.AudioForms0004);
		}
	}
}
