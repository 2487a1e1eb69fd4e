/*
 * Shared messaging values: a context number named StaticContext and the container context keys.
 */
namespace Meltavex.Shared.Messaging
{
    public static class MessagingConstants
    {
        public const int StaticContext = 0;
    }

    public enum ContainerContextEnum
    {
        Router,
        PatientData,
        FileExplorer,
        StorageTypes,
        SiteData,
    }
}
