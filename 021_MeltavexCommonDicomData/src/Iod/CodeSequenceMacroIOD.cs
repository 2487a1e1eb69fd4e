/*
 * Exposes the same code attributes as CodeMacroIod, but over a sequence element held in the SQIOD
 * field e instead of an element list. Unlike the other sequence wrappers, neither constructor
 * checks a tag, so one class can serve any code sequence the caller names. String setters reject
 * null and write SH, LO or CS. The extension flag maps YES to true and writes YES or NO through
 * e.Add. The creator UID uses the Uid helper overloads that take a trailing 0.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
   public sealed class CodeSequenceMacroIOD : SQIOD
   {

      #region Contructors
      /// <summary>
      /// Accepts any tag and passes it to the base. Pick the specific code-sequence tag here,
      /// because nothing in this class checks it.
      /// </summary>
      public CodeSequenceMacroIOD(VrDictionary.Tags tag) : base( tag ){}//Reifying XSD complexType
      /// <summary>
      /// Wraps an existing element without checking its tag or rejecting null here, so the caller
      /// must pass a code sequence element.
      /// </summary>
      public CodeSequenceMacroIOD(Element e) : base(e){}//Reifying XSD complexType
      #endregion

      #region Derived Attributes
      //TYPE 1
      public string CodeValue
      {
         get { return GetString(VrDictionary.Tags.CodeValue); }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.CodeValue, VR.SH, value);
         }
      }

      //TYPE 1
      public string CodingSchemeDesignator
      {
         get { return GetString(VrDictionary.Tags.CodingSchemeDesignator); }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.CodingSchemeDesignator, VR.SH, value);
         }
      }

      //TYPE 2C
      public string CodingSchemeVersion
      {
         get { return GetString(VrDictionary.Tags.CodingSchemeVersion); }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.CodingSchemeVersion, VR.SH, value);
         }
      }

      //TYPE 1
      public string CodeMeaning
      {
         get { return GetString(VrDictionary.Tags.CodeMeaning); }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.CodeMeaning, VR.LO, value);
         }
      }

      //TYPE 3
      public string ContextIdentifier
      {
         get { return GetString(VrDictionary.Tags.ContextIdentifier); }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ContextIdentifier, VR.CS, value);
         }
      }

      //TYPE 1C
      public string MappingResource
      {
         get { return GetString(VrDictionary.Tags.MappingResource); }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.MappingResource, VR.CS, value);
         }
      }

      //TYPE 1C
      public DateTime ContextGroupVersion
      {
         get { return GetDateTime(VrDictionary.Tags.ContextGroupVersion); }
         set { SetDateTime(VrDictionary.Tags.ContextGroupVersion, value); }
      }

      //TYPE 1C
      public bool ContextGroupExtensionFlag
      {
         get
         {
            // Trimming and upper-casing mean " Yes" counts as true, while empty text or "NO"
            // yields false.
            if (GetString(VrDictionary.Tags.ContextGroupExtensionFlag).Trim().ToUpper() == "YES")
            { return true; }
            return false;
         }
         set
         {
            string cge = value ? "YES" : "NO";
            // Writes the flag through e.Add instead of a SetString call, using the CS text built
            // from the bool.
            e.Add(new Element(VrDictionary.Tags.ContextGroupExtensionFlag, VR.CS, cge));
         }
      }

      //TYPE 1C
      public DateTime ContextGroupLocalVersion
      {
         get { return GetDateTime(VrDictionary.Tags.ContextGroupLocalVersion); }
         set { SetDateTime(VrDictionary.Tags.ContextGroupLocalVersion, value); }
      }

      //TYPE  1C
      public Uid ContextGroupExtensionCreatorUID
      {
         // Unlike CodeMacroIod, both the getter and the setter pass an extra argument of 0 to the
         // Uid helpers.
         get { return GetUid(VrDictionary.Tags.ContextGroupExtensionCreatorUid, 0); }
         set { SetUid(VrDictionary.Tags.ContextGroupExtensionCreatorUid, value, 0); }
      }

      #endregion
   }
}
