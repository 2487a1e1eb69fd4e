/*
 * Defaults for March: range 0 to 1, step 0.5, 100 steps, trilinear sampling.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    public class MarchSettings
    {
        public float Min = 0;
        public float Max = 1;
        public float Step = 0.5f;
        public float MaxSteps = 100f;
        public SampleAlgorithm SampleAlgorithm = SampleAlgorithm.Trilinear;
    }
}
