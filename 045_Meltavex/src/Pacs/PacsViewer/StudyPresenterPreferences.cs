/*
 * Top-level study presenter preferences, kept as public fields with initializers. A new instance
 * therefore starts with a fixed default presenter Guid, an empty modality-to-presenter map, and
 * default classic and mammography preferences.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Pacs.MammographyStudyPresenter.Models;

namespace Meltavex.Pacs.PacsViewer
{
    public sealed class StudyPresenterPreferences : PreferencesBase
    {
        public Guid DefaultStudyPresenter = new Guid("{CE741E2E-5E96-431D-8CC6-9C41735B7CA5}");
        public SerializableDictionary<string, Guid> ModalityStudyPresenterMap = new SerializableDictionary<string, Guid>();
        public ClassicPresenterPreferences ClassicPresenterPreferences = new ClassicPresenterPreferences();
        public MammoPresenterPreferences MammoPresenterPreferences = new MammoPresenterPreferences();
    }
}
