/*
 * Fills FileObjects at construction with 100 sample FileObject entries named "File". ImageNum is
 * set to the loop index, and every other field is drawn at random through static helpers that
 * share one Random.
 */
using System;
using System.Collections.ObjectModel;
using Meltavex.Pacs.StudyBrowserView.Models.FileExplorer;
using Meltavex.Pacs.StudyBrowserView.ViewModels.FileExplorer;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.FileExplorer
{
    public class DesignFileObjectViewModel : FileObjectViewModel
    {
        /// <summary>
        /// Seeded from the clock ticks cast to int, so each load produces different sample values.
        /// </summary>
        private static readonly Random _NumberGenerator = new Random((int)DateTime.Now.Ticks);

        public DesignFileObjectViewModel()
        {
            FileObjects = GenereateFileObjects(100);
        }

        private ObservableCollection<FileObject> GenereateFileObjects(int num)
        {
            var list = new ObservableCollection<FileObject>();
            for (int i = 0; i < num; i++)
            {
                list.Add(new FileObject{Name = "File", Size = GenerateNumber(10,10000), Compressed = GenerateBool(), Local = GenerateBool(), CreationDate = GenerateRandomDate(), ImageNum = i, StorageType = GenerateStorageType()});
            }
            return list;
        }

        public static DateTime GenerateRandomDate()
        {

            return new DateTime(GenerateNumber(1930, 2000), GenerateNumber(1, 12), GenerateNumber(1, 28));
        }

        /// <summary>
        /// Random.Next excludes max, so GenerateNumber(1930, 2000) yields years 1930 through 1999,
        /// and sizes run from 10 to 9999.
        /// </summary>
        private static int GenerateNumber(int min, int max)
        {
            return _NumberGenerator.Next(min,max);
        }

        private static bool GenerateBool()
        {
            // Next(0, 3) yields 0, 1 or 2, and only 2 passes, so about one value in three is true.
            return _NumberGenerator.Next(0, 3) > 1;
        }

        private static string GenerateStorageType()
        {
            int randNum = _NumberGenerator.Next(1, 3);

            if (randNum == 1)
            {
                return "MeltavexFile";
            }

            if (randNum == 2)
            {
                return "ObjectStore";
            }

            return String.Empty;
        }
    }
}
