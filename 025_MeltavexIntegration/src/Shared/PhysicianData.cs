/*
 * Flat data contract holding everything known about one physician: identifiers, professional
 * numbers, specialties, custom fields, distribution preferences, name, demographics, address and
 * contact details. Each property is a plain get and set over its own private field, with no
 * validation, defaults or cross-field logic. The class is both [Serializable] and a
 * [DataContract]. Renaming a private field changes what binary serialization writes, and renaming
 * a property changes the data contract member name.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.Shared
{
    [Serializable]
    [DataContract]
    public class PhysicianData
    {
        /// <summary>
        /// PhysicianID is a non-nullable long, so an object that never had it set reads 0, not
        /// null.
        /// </summary>
        private long _physicianID;
        [DataMember]
        public long PhysicianID
        {
            get { return _physicianID; }
            set { _physicianID = value; }
        }

        /// <summary>
        /// PersonID is a nullable long and UserID a nullable int; null means the value is absent,
        /// which is distinct from 0.
        /// </summary>
        private long? _personID;
        [DataMember]
        public long? PersonID
        {
            get { return _personID; }
            set { _personID = value; }
        }

        private int? _userID;
        [DataMember]
        public int? UserID
        {
            get { return _userID; }
            set { _userID = value; }
        }

        private string _userName;
        [DataMember]
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        /// <summary>
        /// IsReferring has three states: null leaves the flag unknown, which is distinct from
        /// false.
        /// </summary>
        private bool? _isReferring;
        [DataMember]
        public bool? IsReferring
        {
            get { return _isReferring; }
            set { _isReferring = value; }
        }

        /// <summary>
        /// UPIN, EIN and NPI are plain strings; nothing here checks their length or format.
        /// </summary>
        private string _upin;
        [DataMember]
        public string UPIN
        {
            get { return _upin; }
            set { _upin = value; }
        }

        private string _ein;
        [DataMember]
        public string EIN
        {
            get { return _ein; }
            set { _ein = value; }
        }

        private string _npi;
        [DataMember]
        public string NPI
        {
            get { return _npi; }
            set { _npi = value; }
        }

        private string _specialty1;
        [DataMember]
        public string Specialty1
        {
            get { return _specialty1; }
            set { _specialty1 = value; }
        }

        private string _specialty2;
        [DataMember]
        public string Specialty2
        {
            get { return _specialty2; }
            set { _specialty2 = value; }
        }

        /// <summary>
        /// CustomField1 to CustomField3 are untyped strings, and this class gives them no meaning
        /// or checks.
        /// </summary>
        private string _customField1;
        [DataMember]
        public string CustomField1
        {
            get { return _customField1; }
            set { _customField1 = value; }
        }

        private string _customField2;
        [DataMember]
        public string CustomField2
        {
            get { return _customField2; }
            set { _customField2 = value; }
        }

        private string _customField3;
        [DataMember]
        public string CustomField3
        {
            get { return _customField3; }
            set { _customField3 = value; }
        }

        /// <summary>
        /// ReportDistMethod1 and ReportDistMethod2 are plain strings; nothing in this class
        /// converts or checks them against ReportDistributionMethodType.
        /// </summary>
        private string _reportDistMethod1;
        [DataMember]
        public string ReportDistMethod1
        {
            get { return _reportDistMethod1; }
            set { _reportDistMethod1 = value; }
        }

        private string _reportDistMethod2;
        [DataMember]
        public string ReportDistMethod2
        {
            get { return _reportDistMethod2; }
            set { _reportDistMethod2 = value; }
        }

        /// <summary>
        /// MiddleInitial is a string, not a char, so nothing limits it to one character.
        /// </summary>
        private string _firstName;
        [DataMember]
        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        private string _lastName;
        [DataMember]
        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }

        private string _middleInitial;
        [DataMember]
        public string MiddleInitial
        {
            get { return _middleInitial; }
            set { _middleInitial = value; }
        }

        /// <summary>
        /// DateOfBirth is nullable, so an unknown birth date stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        private DateTime? _dateOfBirth;
        [DataMember]
        public DateTime? DateOfBirth
        {
            get { return _dateOfBirth; }
            set { _dateOfBirth = value; }
        }

        private string _gender;
        [DataMember]
        public string Gender
        {
            get { return _gender; }
            set { _gender = value; }
        }

        private string _practiceName;
        [DataMember]
        public string PracticeName
        {
            get { return _practiceName; }
            set { _practiceName = value; }
        }

        /// <summary>
        /// Address parts are separate free-text strings; State is plain text here, not a StateInfo
        /// reference.
        /// </summary>
        private string _address1;
        [DataMember]
        public string Address1
        {
            get { return _address1; }
            set { _address1 = value; }
        }

        private string _address2;
        [DataMember]
        public string Address2
        {
            get { return _address2; }
            set { _address2 = value; }
        }

        private string _city;
        [DataMember]
        public string City
        {
            get { return _city; }
            set { _city = value; }
        }

        private string _state;
        [DataMember]
        public string State
        {
            get { return _state; }
            set { _state = value; }
        }

        private string _zip;
        [DataMember]
        public string Zip
        {
            get { return _zip; }
            set { _zip = value; }
        }

        /// <summary>
        /// Phones, the extension and the fax number are free-form strings, so their formatting is
        /// whatever the assigned value contains.
        /// </summary>
        private string _homePhone;
        [DataMember]
        public string HomePhone
        {
            get { return _homePhone; }
            set { _homePhone = value; }
        }

        private string _mobilePhone;
        [DataMember]
        public string MobilePhone
        {
            get { return _mobilePhone; }
            set { _mobilePhone = value; }
        }

        private string _workPhone;
        [DataMember]
        public string WorkPhone
        {
            get { return _workPhone; }
            set { _workPhone = value; }
        }

        private string _workPhoneExt;
        [DataMember]
        public string WorkPhoneExt
        {
            get { return _workPhoneExt; }
            set { _workPhoneExt = value; }
        }

        private string _fax;
        [DataMember]
        public string Fax
        {
            get { return _fax; }
            set { _fax = value; }
        }

        private string _email;
        [DataMember]
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        /// <summary>
        /// No DataMember sets Name or Order. The contract therefore uses the property names and
        /// writes members alphabetically, not in declaration order.
        /// </summary>
        private string _billingNumber;
        [DataMember]
        public string BillingNumber
        {
            get { return _billingNumber; }
            set { _billingNumber = value; }
        }

        /// <summary>
        /// FullName is stored, not built from FirstName, MiddleInitial and LastName. Updating only
        /// one side leaves them disagreeing.
        /// </summary>
        private string _fullName;
        [DataMember]
        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }
    }
}
