/*
 * Builds observable collections of sample studies and series for design-time views. Modality,
 * dates, priority, status and image count come from one random generator seeded from the clock, so
 * each load shows different values. Names and identifiers come from the loop index.
 */
using System;
using System.Collections.ObjectModel;
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData
{
    /// <summary>
    /// Random sample studies and series for the designer views; the values differ on each load.
    /// </summary>
    public static class DesignService
    {
        /// <summary>
        /// The seed is the tick count cast to int, so it may be negative, which Random accepts.
        /// </summary>
        private static readonly Random _NumberGenerator = new Random((int)DateTime.Now.Ticks);

        private static readonly string[] _Modalities = { "CT", "MR", "CR", "US", "NM" };

        public static ObservableCollection<BrowserStudyModel> GenerateStudies(int count)
        {
            var studies = new ObservableCollection<BrowserStudyModel>();
            // A count of zero or less gives an empty collection.
            for (int i = 0; i < count; i++)
            {
                // Next(0, 5) gives 0 to 4 for the priority and Next(0, 6) gives 0 to 5 for the
                // status. Study dates fall between today and 364 days back.
                studies.Add(new BrowserStudyModel
                {
                    PatientId = "P" + i,
                    LastName = "Patient" + i,
                    FirstName = "Design",
                    Modality = _Modalities[_NumberGenerator.Next(_Modalities.Length)],
                    StudyDescription = "Study " + i,
                    StudyDate = DateTime.Today.AddDays(-_NumberGenerator.Next(0, 365)),
                    PriorityType = (BrowserStudyModel.PriorityTypes)_NumberGenerator.Next(0, 5),
                    StatusType = (BrowserStudyModel.StatusTypes)_NumberGenerator.Next(0, 6)
                });
            }
            return studies;
        }

        public static ObservableCollection<BrowserSeriesModel> GenerateSeries(int count)
        {
            var series = new ObservableCollection<BrowserSeriesModel>();
            for (int i = 0; i < count; i++)
            {
                // ID counts from 0, while SeriesID and the description count from 1; for example,
                // i = 2 gives ID 2, SeriesID "3" and "Series 3". ImageCount runs from 1 to 499.
                series.Add(new BrowserSeriesModel
                {
                    ID = i,
                    SeriesID = (i + 1).ToString(),
                    Description = "Series " + (i + 1),
                    Modality = _Modalities[_NumberGenerator.Next(_Modalities.Length)],
                    ModifiedDate = DateTime.Today.AddDays(-_NumberGenerator.Next(0, 365)),
                    ImageCount = _NumberGenerator.Next(1, 500)
                });
            }
            return series;
        }
    }
}
