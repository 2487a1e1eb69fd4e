/*
 * Named modality with its image entries, as sent to the station.
 */
namespace Meltavex.Libraries.Viewer.Extensions.Mammo
{
    public class BELLENOModalityGroup
    {
        public string Modality { get; set; }
        public BELLENODicomObject[] BELLENODicomObjects { get; set; }
    }
}
