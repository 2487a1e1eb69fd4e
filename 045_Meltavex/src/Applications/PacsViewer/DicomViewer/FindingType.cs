/*
 * Internal list of mammography finding kinds, from breast density and calcifications to masses and
 * tissue asymmetry.
 */
namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    internal enum FindingType
    {
        /// <summary>
        /// Unknown has value zero, so it is what a default FindingType holds before any finding
        /// kind is assigned.
        /// </summary>
        Unknown,
        BreastDensity,
        CalcCluster,
        IndividualCalc,
        ArchitecturalDistortion,      
        TubularDensity,
        IntraMammaryLymphNode,
        TrabecularThickening,
        BreastComposition,
        SkinRetraction,
        SkinThickening,
        AxillaryAdenopathy,
        SkinLesion,
        CoopersLigamentChanges,
        Edema,
        MassInSkin,
        MassOnSkin,
        AxillaryLymphNode,
        SelectedRegion,
        BreastGeometry,
        ImageQuality,
        NonLesion,
        Nipple,
        MassWithCalcs,
        BreastMass,
        FocalAsymetricBreastTissue,
        AsymmetricBreastTissue
    }
}
