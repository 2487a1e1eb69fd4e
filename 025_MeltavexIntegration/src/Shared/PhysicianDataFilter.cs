/*
 * Data contract of search criteria for physicians: name parts, a user ID and the referring flag.
 * UserID and IsReferring are nullable, so an unset value stays distinct from 0 or false. Each
 * property is a plain get and set over its own field.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.Shared
{
    [Serializable]
    [DataContract]
    public class PhysicianDataFilter
    {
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
        
        private int? _userID;
        [DataMember]
        public int? UserID
        {
            get { return _userID; }
            set { _userID = value; }
        }

        private bool? _isReferring;
        [DataMember]
        public bool? IsReferring
        {
            get { return _isReferring; }
            set { _isReferring = value; }
        }
    }
}
