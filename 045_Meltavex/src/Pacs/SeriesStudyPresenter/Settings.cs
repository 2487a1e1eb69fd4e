/*
 * Exposes two values of a ClassicPresenterPreferences object as bindable properties, reading and
 * writing through to that object and raising property-change notifications.
 */
using System;
using System.Collections.Generic;

using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.SeriesStudyPresenter.Models;

namespace Meltavex.Pacs.SeriesStudyPresenter
{
	internal sealed class Settings : Model
	{
		#region Fields

		private ClassicPresenterPreferences _preferences;

		#endregion

		#region Construction

		public Settings(ClassicPresenterPreferences preferences)
		{
			SetPreferences(preferences);
		}

		#endregion

		#region Properties

		public Boolean AutoSaveSeriesDescriptionWhenSavingHangingProtocol
		{
			get
			{
				return _preferences.AutoSaveSeriesDescriptionWhenSavingHangingProtocol;
			}
			set
			{
				// Writes and notifies only when the value actually differs, so reassigning the
				// same value raises no event.
				if(value != _preferences.AutoSaveSeriesDescriptionWhenSavingHangingProtocol)
				{
					_preferences.AutoSaveSeriesDescriptionWhenSavingHangingProtocol = value;
					OnPropertyChanged("AutoSaveSeriesDescriptionWhenSavingHangingProtocol");
				}
			}
		}

		public IList<Models.HangingProtocol> HangingProtocols
		{
			get
			{
				return _preferences.HangingProtocols;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Raises notifications for both properties so that bindings read them again from the new
		/// preferences object.
		/// </summary>
		private void SetPreferences(ClassicPresenterPreferences preferences)
		{
			_preferences = preferences;
			OnPropertyChanged("AutoSaveSeriesDescriptionWhenSavingHangingProtocol");
			OnPropertyChanged("HangingProtocols");
		}
		#endregion
	}
}
