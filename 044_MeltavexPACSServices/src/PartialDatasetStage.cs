/*
 * Three stages in order: Initial 0, Intermediate 1, Final 2.
 */
namespace Meltavex.PACS.Services
{
    public enum PartialDatasetStage
    {
        Initial,
        Intermediate,
        Final
    }
}
