namespace Meltavex.Security
{
    /// <summary>
    /// The logged in user's acceptance of the product licence agreement.
    /// </summary>
    public interface IUserProducts
    {
        bool GetLicenseAgreementAcceptance();

        void SetLicenseAgreementAcceptance(bool accepted);
    }
}
