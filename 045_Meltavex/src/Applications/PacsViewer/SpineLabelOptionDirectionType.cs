/*
 * Labeling order option; SuperiorToInferior is zero and the default.
 */
namespace Meltavex.Applications.PacsViewer
{
    public enum SpineLabelOptionDirectionType
    {
        SuperiorToInferior,
        InferiorToSuperior,
    }
}
