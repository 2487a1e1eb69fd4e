using System;
using System.ComponentModel;
using System.Data.SqlClient;


namespace Meltavex.Libraries.Dicom
{
   /// <summary>
   /// Container for dataset findings
   /// </summary>
   public class DatasetFinding
   {

      /// <summary>
      /// Creates an instance of this class with a given date
      /// </summary>
      /// <param name="date"></param>
      public DatasetFinding(DateTime date)
      {
         // The date is only set here and ModifiedDate has no setter, so the lock age counts from
         // construction.
         modifiedDate = date;
      }

      /// <summary>
      /// Text of the finding
      /// </summary>
      string strFinding = "";
      /// <summary>
      /// Gets or sets the finding.
      /// </summary>
      /// <value>The finding.</value>
      public string Finding
      {
         get { return strFinding; }
         set { strFinding = value; }
      }

      /// <summary>
      /// The userID of this finding's author.
      /// </summary>
      int userID = -1;
      /// <summary>
      /// Gets or sets the user ID.
      /// </summary>
      /// <value>The user ID.</value>
      public int UserID
      {
         get { return userID; }
         set { userID = value; }
      }

      private bool isNew = false;
      /// <summary>
      /// Gets or sets a value indicating whether this instance is new.
      /// </summary>
      /// <value><c>true</c> if this instance is new; otherwise, <c>false</c>.</value>
      public bool IsNew
      {
         get { return isNew; }
         set { isNew = value; }
      }

      bool isStored = false;
      /// <summary>
      /// Gets or sets a value indicating whether this instance is stored.
      /// </summary>
      /// <value><c>true</c> if this instance is stored; otherwise, <c>false</c>.</value>
      public bool IsStored
      {
         get { return isStored; }
         set { isStored = value; }
      }

      DateTime modifiedDate;
      /// <summary>
      /// Gets the modified date.
      /// </summary>
      /// <value>The modified date.</value>
      public DateTime ModifiedDate
      {
         get { return modifiedDate; }
      }

      string ds;
      /// <summary>
      /// Gets or sets the dataset instance UID
      /// </summary>
      /// <value>The ds.</value>
      public string DatasetInstanceUID
      {
         get { return ds; }
         set { ds = value; }
      }


      /// <summary>
      /// Returns whether or not this finding can be changed without creating a new entry
      /// </summary>
      public bool IsImmutable
      {
         // True once the finding is more than thirty minutes old, measured against local time. A
         // finding modified at 10:00 becomes immutable just after 10:30. The date passed in must
         // also be local time, or the cutoff shifts by the UTC offset.
         get { return modifiedDate < DateTime.Now.Subtract(TimeSpan.FromMinutes(30)); }
      }
   }
}
