/// <summary>
/// Holds five strings identifying a measurement source: manufacturer, SR type, SR description,
/// implementation version and implementation class UID, each with a plain getter and setter. The
/// default constructor sets all five to empty strings. The other constructor stores its arguments
/// as given, nulls included. Public constants list SR type codes and description texts for adult
/// echo, OB-GYN, pediatric echo and vascular reports. The class itself never reads these constants,
/// and nothing here checks that a type and a description belong together.
/// </summary>
public class MeasurementIdentifier
{
    public const string ECHO_SR_TYPE = "12500^DCM";
    public const string OB_GYN_SR_TYPE = "12500^DCM";
    public const string PED_ECHO_SR_TYPE = "995300^DCM";
    public const string VASCULAR_SR_TYPE = "125100^DCM";

    public const string ECHO_SR_DESC = "Adult Echocardiography Procedure Report";
    public const string OB_GYN_SR_DESC = "OB-GYN Ultrasound Procedure Report";
    public const string PED_ECHO_SR_DESC = "Pediatric Echocardiography Procedure Report";
    public const string VASCULAR_SR_DESC = "Vascular Ultrasound Procedure Report";

    private string manufacturer;
    private string srType;
    private string srDescription;
    private string implVersion;
    private string implClassUID;

    public MeasurementIdentifier () 
    {
        manufacturer = "";
        srType = "";
        srDescription = "";
        implVersion = "";
        implClassUID = "";
    }
    public MeasurementIdentifier(string inManufacturer, string inSRType, 
        string inSRDescription, string inImplVersion, string inImplClassUID)
    {
        manufacturer = inManufacturer;
        srType = inSRType;
        srDescription = inSRDescription;
        implVersion = inImplVersion;
        implClassUID = inImplClassUID;
    }

    public string Manufacturer
    {
        set { manufacturer = value; }
        get { return manufacturer; }
    }
    public string SRType
    {
        set { srType = value; }
        get { return srType; }
    }
    public string SRDescription
    {
        set { srDescription = value; }
        get { return srDescription; }
    }
    public string ImplVersion
    {
        set { implVersion = value; }
        get { return implVersion; }
    }
    public string ImplClassUID
    {
        set { implClassUID = value; }
        get { return implClassUID; }
    }

}
