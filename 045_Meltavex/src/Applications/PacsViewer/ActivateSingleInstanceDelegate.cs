namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Called in the running instance with the arguments a second start handed over to it.
    /// </summary>
    public delegate void ActivateSingleInstanceDelegate(string[] args);
}
