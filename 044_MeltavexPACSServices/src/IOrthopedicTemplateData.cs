/*
 * Holds two read-write parameter format strings.
 */
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
    public interface IOrthopedicTemplateData
    {
        string OrthopedicTemplatesParameterFormat { get; set; }
        string ViewStudyOnOtherWorkstationParameterFormat { get; set; }
    }
}
