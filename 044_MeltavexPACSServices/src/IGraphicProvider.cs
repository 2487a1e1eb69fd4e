/*
 * Defines an unnamed, session-bound WCF contract that renders graphics as byte arrays. It works
 * from a dataset identifier, a SOP instance UID or a series-level UID, each with
 * DatasetGraphicOptions.
 */
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
	[ServiceContract(SessionMode=SessionMode.Required)]
	public interface IGraphicProvider
    {
        [OperationContract(Name = "Meltavex.PACS.Services.IGraphicProvider.CreateGraphic")]
        byte[] CreateGraphic(DicomDatasetIdentifier dicomDataset, DatasetGraphicOptions options);
        /// <summary>
        /// Works from a SOP instance UID string instead of a DicomDatasetIdentifier.
        /// </summary>
        [OperationContract(Name = "Meltavex.PACS.Services.IGraphicProvider.CreateDicomFileGraphic")]
        byte[] CreateDicomFileGraphic(string sopInstanceUID, DatasetGraphicOptions options);

		[OperationContract(Name = "Meltavex.PACS.Services.IGraphicProvider.CreateSeriesGraphic")]
		byte[] CreateSeriesGraphic(string instanceUID, DatasetGraphicOptions options);
	}
}
