/*
 * Exposes the code attributes of a coded entry (value, scheme designator and version, meaning,
 * context, mapping and extension fields) over an element list managed by IODLegacy. String
 * properties read by tag, reject null on write, and use SH, LO or CS as each tag needs. Dates and
 * the creator UID go through the DateTime and Uid helpers. The extension flag is a bool over a
 * text value: the getter parses YES, and the setter writes YES or NO with elist.Add instead of
 * SetString.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltavex.Common.DicomData.Iod
{
   [Guid("6DD151DD-BD26-4d9e-91EC-2AE2CE1DDD70")] 
   [ClassInterface(ClassInterfaceType.None )]

   public sealed class CodeMacroIod:IODLegacy
   {
      public CodeMacroIod():base(){}//Reifying XSD complexType
      public CodeMacroIod(ElementList elist):base(elist){}//Reifying XSD complexType

      #region Derived Attributes

      public string CodeValue
      {
         get { return GetString(VrDictionary.Tags.CodeValue); }
         set 
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.CodeValue, VR.SH, value); 
         }
      }

      public string CodingSchemeDesignator
      {
         get { return GetString(VrDictionary.Tags.CodingSchemeDesignator); }
         set 
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.CodingSchemeDesignator, VR.SH, value); 
         }
      }

      public string CodingSchemeVersion
      {
         get { return GetString(VrDictionary.Tags.CodingSchemeVersion); }
         set 
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.CodingSchemeVersion, VR.SH, value); 
         }
      }

      public string CodeMeaning
      {
         get { return GetString(VrDictionary.Tags.CodeMeaning); }
         set 
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.CodeMeaning, VR.LO, value); 
         }
      }

      public string ContextIdentifier
      {
         get { return GetString(VrDictionary.Tags.ContextIdentifier); }
         set 
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ContextIdentifier, VR.CS, value);
         }
      }

      public string MappingResource
      {
         get { return GetString(VrDictionary.Tags.MappingResource); }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.MappingResource, VR.CS, value); 
         }
      }

      public DateTime ContextGroupVersion
      {
         get { return GetDateTime(VrDictionary.Tags.ContextGroupVersion); }
         set { SetDateTime(VrDictionary.Tags.ContextGroupVersion, value); }
      }

      public bool ContextGroupExtensionFlag
      {
         get 
         { 
            // The value is trimmed and upper-cased before comparison, so " yes " gives true, while
            // "NO" or any other text gives false.
            if (GetString(VrDictionary.Tags.ContextGroupExtensionFlag).Trim().ToUpper() == "YES")
            { return true; }
            return false;
         }
         set
         {
            string strValue = value ? "YES" : "NO";
            // The flag goes through elist.Add as a CS element with text built from the bool, so
            // reading it back through the getter returns the same bool.
            elist.Add(new Element(VrDictionary.Tags.ContextGroupExtensionFlag, VR.CS, strValue));
         }
      }

      public DateTime ContextGroupLocalVersion
      {
         get { return GetDateTime(VrDictionary.Tags.ContextGroupLocalVersion); }
         set { SetDateTime(VrDictionary.Tags.ContextGroupLocalVersion, value); }
      }

      public Uid ContextGroupExtensionCreatorUID
      {
         // The creator UID is read and written as a Uid object through the base helpers, not as a
         // string.
         get { return GetUid(VrDictionary.Tags.ContextGroupExtensionCreatorUid); }
         set { SetUid(VrDictionary.Tags.ContextGroupExtensionCreatorUid, value); }
      }

      #endregion
   }
}
