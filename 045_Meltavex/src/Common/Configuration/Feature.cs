namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// Features a server licence can grant to the viewer (checked by name with
    /// <see cref="License.IsAuthorized{T}"/>).
    /// </summary>
    public enum Feature
    {
        DocumentsOnly
    }
}
