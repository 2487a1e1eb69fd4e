namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// Checks that a connect point of a product can be used; throws when it cannot.
    /// </summary>
    public interface IConnectPointTester
    {
        void Test(Meltavex.Common.Remoting.ConnectPoint connectPoint);
    }
}
