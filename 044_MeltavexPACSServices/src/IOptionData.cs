/*
 * Defines a session-bound WCF contract that reads and changes named option values as strings.
 */
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "OptionValues")]
    public interface IOptionData
    {
        [OperationContract(Name = "Opt_01_09")]
        string ReadOptionValue(string optionName);
        /// <summary>
        /// The caller supplies the default value returned through this separate operation.
        /// </summary>
        [OperationContract(Name = "Opt_01_07")]
        string ReadOptionValueWithDefault(string optionName, string defaultValue);
        /// <summary>
        /// Option values are stored as strings, so callers convert them when reading.
        /// </summary>
        [OperationContract(Name = "Opt_02_04")]
        void ChangeOptionValue(string optionName, string optionValue);
    }
}
