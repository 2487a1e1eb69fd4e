namespace Meltavex.Pacs.ComponentModel
{
    /// <summary>
    /// The service container that holds the components shared across the whole application.
    /// </summary>
    public interface IApplicationServiceProvider : IPacsServiceProviderContainer
    {
    }
}
