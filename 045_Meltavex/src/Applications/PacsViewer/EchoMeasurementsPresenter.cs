/*
 * Computes derived echocardiogram results from measured distances. The analysis definition is read
 * from an XML file next to the entry assembly, and the base class runs its analysis first. After
 * that, each derived value is written only when every input it needs has data. Later steps read
 * values written by earlier ones, so EF uses the EDV and ESV volumes set just above it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Common.DicomData;
using Meltavex.Instrumentation;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer
{
    internal class EchoMeasurementsPresenter : MeasurementAnalysisPresenter
    {
        public EchoMeasurementsPresenter(IFindingsProvider findingsProvider)
            : base(CreateAnalysisDefinition(), findingsProvider)
        {
        }

        /// <summary>
        /// Reads the file on every construction; when GetEntryAssembly returns null the executing
        /// assembly's folder is used, and the `as` cast yields null if the XML root is of another
        /// type.
        /// </summary>
        private static MeasurementAnalysisDefinition CreateAnalysisDefinition()
        {
            MeasurementAnalysisDefinition definition;

            // The measurements "definition" remains essentially hard coded. Without an entry
            // assembly (a test runner's domain) the folder of this assembly is used, as PatientCDCreator does.
            using (Stream stream = File.OpenRead(Path.Combine(Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location), "Echocardiogram.analysis.xml")))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(MeasurementAnalysisDefinition));
                definition = deserializer.Deserialize(stream) as MeasurementAnalysisDefinition;
            }

            return definition;
        }

        /// <summary>
        /// Every measurement and calculation key used here must be present, or the dictionary
        /// indexer throws KeyNotFoundException.
        /// </summary>
        protected override void AnalyzeMeasurements(Dictionary<string, MeasurementDefinition> measurements, Dictionary<string, CalculationDefinition> calculations)
        {
            base.AnalyzeMeasurements(measurements, calculations);

            ValueDefinition lvidValue = Array.Find(measurements["LVIDd"].Values, v => (v.Type == "DeltaY"));
            if (lvidValue.HasData)
            {
                double lvidDist = lvidValue.InterpretData();
                ValueDefinition vol = Array.Find(calculations["EDV"].Values, c => c.Type == "Volume");
                // Volume is 7 / (2.4 + d) * d³: an LVIDd of 5 gives 7 / 7.4 * 125 ≈ 118.24.
                vol.SetData(7.0 / (2.4 + lvidDist) * Math.Pow(lvidDist, 3));
            }

            lvidValue = Array.Find(measurements["LVIDs"].Values, v => (v.Type == "DeltaY"));
            if (lvidValue.HasData)
            {
                double lvidDist = lvidValue.InterpretData();
                ValueDefinition vol = Array.Find(calculations["ESV"].Values, c => c.Type == "Volume");
                // Same formula applied to LVIDs: 3.2 gives 7 / 5.6 * 32.768 = 40.96.
                vol.SetData(7.0 / (2.4 + lvidDist) * Math.Pow(lvidDist, 3));
            }

            ValueDefinition volumeValue = Array.Find(calculations["EDV"].Values, v => (v.Type == "Volume"));
            ValueDefinition volumeValue2 = Array.Find(calculations["ESV"].Values, v => (v.Type == "Volume"));
            if (volumeValue.HasData && volumeValue2.HasData)
            {
                double vol1 = volumeValue.InterpretData();
                double vol2 = volumeValue2.InterpretData();
                // Percent drop from EDV to ESV: (118.24 - 40.96) / 118.24 * 100 ≈ 65.36.
                Array.Find(calculations["EF"].Values, x => x.Type == "Percent Change").SetData(((vol1 - vol2) / vol1) * 100);
            }

            lvidValue = Array.Find(measurements["LVIDd"].Values, v => (v.Type == "DeltaY"));
            ValueDefinition lvidValue2 = Array.Find(measurements["LVIDs"].Values, v => (v.Type == "DeltaY"));
            if (lvidValue.HasData && lvidValue2.HasData)
            {
                double dist1 = lvidValue.InterpretData();
                double dist2 = lvidValue2.InterpretData();
                // Percent drop in diameter: LVIDd 5 and LVIDs 3.2 give (5 - 3.2) / 5 * 100 = 36.
                Array.Find(calculations["FS"].Values, x => x.Type == "Percent Change").SetData(((dist1 - dist2) / dist1) * 100);
            }

            ValueDefinition ivsdValue = Array.Find(measurements["IVSd"].Values, v => (v.Type == "DeltaY"));
            ValueDefinition lpwdValue = Array.Find(measurements["LVPWd"].Values, v => (v.Type == "DeltaY"));
            if (ivsdValue.HasData && lpwdValue.HasData)
            {
                double ivs = ivsdValue.InterpretData();
                double lpw = lpwdValue.InterpretData();
                // Double division, so a zero LVPWd gives infinity or NaN rather than an exception;
                // the same holds for the LA/Ao and MV ratios.
                Array.Find(calculations["IVS/LVPW"].Values, x => x.Type == "Ratio").SetData(ivs / lpw);
            }

            ValueDefinition ladValue = Array.Find(measurements["LA Dimen"].Values, v => (v.Type == "DeltaY"));
            ValueDefinition aorddValue = Array.Find(measurements["AoR Diam"].Values, v => (v.Type == "DeltaY"));
            if (ladValue.HasData && aorddValue.HasData)
            {
                double lavl = ladValue.InterpretData();
                double aovl = aorddValue.InterpretData();
                Array.Find(calculations["LA/Ao"].Values, x => x.Type == "Ratio").SetData(lavl / aovl);
            }

            lvidValue = Array.Find(measurements["LVIDd"].Values, v => (v.Type == "DeltaY"));
            ivsdValue = Array.Find(measurements["IVSd"].Values, v => (v.Type == "DeltaY"));
            lpwdValue = Array.Find(measurements["LVPWd"].Values, v => (v.Type == "DeltaY"));
            if (lvidValue.HasData && ivsdValue.HasData && lpwdValue.HasData)
            {
                double lvidDist = lvidValue.InterpretData();
                double ivs = ivsdValue.InterpretData();
                double lpw = lpwdValue.InterpretData();

                // Difference of cubes: LVIDd 5, IVSd 1 and LVPWd 1 give 343 - 125 = 218, then 1.04
                // * 218 * 0.8 + 0.6 = 181.976.
                double first = Math.Pow(lvidDist + ivs + lpw, 3) - Math.Pow(lvidDist, 3);
                double constant = 1.04;
                double constant2 = 0.8;
                double constant3 = 0.6;
                Array.Find(calculations["LV Mass"].Values, x => x.Type == "Mass").SetData(constant * first * constant2 + constant3);
            }

            ValueDefinition mvpeValue = Array.Find(measurements["MV Peak E"].Values, v => (v.Type == "DeltaY"));
            ValueDefinition mvpaValue = Array.Find(measurements["MV Peak A"].Values, v => (v.Type == "DeltaY"));
            if (mvpeValue.HasData && mvpaValue.HasData)
            {
                double mve = mvpeValue.InterpretData();
                double mpa = mvpaValue.InterpretData();
                // Ratio of the Peak E to the Peak A value: 0.8 and 0.5 give 1.6.
                Array.Find(calculations["MV"].Values, x => x.Type == "Ratio").SetData(mve / mpa);
            }
        }
    }
}
