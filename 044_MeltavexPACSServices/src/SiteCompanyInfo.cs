/*
 * Holds the site's company contact details and the files used when producing patient CDs: a merge
 * CSV file name with its row template, a logo and a label template, the last two also kept as raw
 * bytes. Every value starts with a default and can be replaced through its public field or
 * property.
 */
using System;

namespace Meltavex.PACS.Services
{
    [Serializable]
    public class SiteCompanyInfo
    {
        /// <summary>
        /// Public fields with preset defaults; under [Serializable] they are serialized together
        /// with the private backing fields below.
        /// </summary>
        public string CompanyName = "Meltavex";
        public string AddressLine1 = "100 Example Way";
        public string AddressLine2 = "Suite 100";
        public string AddressCity = "Sampletown";
        public string AddressStateProvince = "ST";
        public string AddressPostalCode = "00000";
        public string AddressCountry = "USA";
        public string PhoneNumber = "555-010-0100";

        private string _mergeFileName = "Patient CD Merge.csv";
        public string MergeFileName
        {
            get
            {
                return _mergeFileName;
            }
            set
            {
                _mergeFileName = value;
            }
        }

        /// <summary>
        /// Each &lt;...&gt; token stands for one value; the address lines, the combined city, state
        /// and postal code, and the phone number are wrapped in double quotes so commas inside them
        /// stay within one CSV column.
        /// </summary>
        private string _mergeString = "<PatientName>,<PatientDOB>,<Exams>,<Date>,<ImagePath>,\"<Address1>\",\"<Address2>\",\"<City>, <State> <PostalCode>\",\"<PhoneNumber>\"";
        public string MergeString
        {
            get
            {
                return _mergeString;
            }
            set
            {
                _mergeString = value;
            }
        }

        private string _logoFileName = "SiteLogo.jpg";
        public string LogoFileName
        {
            get
            {
                return _logoFileName;
            }
            set
            {
                _logoFileName = value;
            }
        }

        /// <summary>
        /// Null until image bytes are assigned; LogoFileName only names the file.
        /// </summary>
        private byte[] _companyLogo = null;
        public byte[] CompanyLogo
        {
            get
            {
                return _companyLogo;
            }
            set
            {
                _companyLogo = value;
            }
        }

        private string _labelTemplateFileName = "Patient CD Template.std";
        public string LabelTemplateFileName
        {
            get
            {
                return _labelTemplateFileName;
            }
            set
            {
                _labelTemplateFileName = value;
            }
        }

        /// <summary>
        /// Same pattern as the logo: null by default, with LabelTemplateFileName naming the file.
        /// </summary>
        private byte[] _labelTemplate = null;
        public byte[] LabelTemplate
        {
            get
            {
                return _labelTemplate;
            }
            set
            {
                _labelTemplate = value;
            }
        }
    }
}
