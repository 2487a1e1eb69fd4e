using System;
using System.Text;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Enums;

namespace Meltavex.Libraries.Dicom
{
  public class DicomQuery : DicomRequest
  {
    // (0020,000D) Study Instance UID
    private const uint StudyInstanceUidTag = 0x0020000D;
    // (0020,000E) Series Instance UID
    private const uint SeriesInstanceUidTag = 0x0020000E;
    // (0008,0018) SOP Instance UID
    private const uint SopInstanceUidTag = 0x00080018;

    private bool m_retrieveImages = false;
    private bool m_retrievePatient = false;
    private DicomDataset m_dataset = null;
    private ElementList m_elements = new ElementList();

    private bool m_setConditionLevel = false;
    private LevelType m_conditionLevel = LevelType.UNKNOWN;

    public DicomQuery()
    {
      // The dataset writes into m_elements, which Level inspects through GetQueryElements.
      m_dataset = new DicomDataset(m_elements);
    }

    public override void Dispose()
    {
      base.Dispose();
    }

    /// <summary>
    /// The current level of the query.  It will check the query parameters before giving you a value here.
    /// You can force a level, in which case the query parameters are no longer checked.
    /// </summary>
    public LevelType Level
    {
      get
      {
        // Once a caller sets Level, the inferred value is no longer computed and the stored value
        // is returned as is.
        if (!m_setConditionLevel)
        {
          if (RetrieveImages)
          {
            // Check these in the order of highest to lowest priority
            if (CheckForTag(GetQueryElements(), SeriesInstanceUidTag))
              m_conditionLevel = LevelType.SERIES;
            // Checked after the series UID so that an image UID overrides it and a retrieve names
            // a single image.
            if (CheckForTag(GetQueryElements(), SopInstanceUidTag))
              m_conditionLevel = LevelType.IMAGE;
          }
          else // query
          {
            // Check these in the order of highest to lowest priority
            if (CheckForTag(GetQueryElements(), StudyInstanceUidTag))
            {
              // A query only narrows from the study level when a study UID is given; a series UID
              // alone leaves the level unchanged.
              m_conditionLevel = LevelType.SERIES;
              if (CheckForTag(GetQueryElements(), SeriesInstanceUidTag))
                m_conditionLevel = LevelType.IMAGE;
            }
          }
        }
        // If no identifier matches, this returns the last stored value, NONE at first, or whatever
        // an earlier read inferred.
        return m_conditionLevel;
      }
      set
      {
        m_conditionLevel = value;
        m_setConditionLevel = true;
      }
    }

    /// <summary>
    /// Specifies that the query shall return image objects
    /// </summary>
    public bool RetrieveImages
    {
      get { return m_retrieveImages; }
      set { m_retrieveImages = value; }
    }

    /// <summary>
    /// Specifies that the query shall return patient objects
    /// </summary>
    public bool RetrievePatients
    {
      get { return m_retrievePatient; }
      set { m_retrievePatient = value; }
    }

    public void AddParameter(DicomDataset.Tag tag, string val)
    {
      m_dataset.AddString(tag, val);
    }

    public void AddDate(DicomDataset.Tag tag, DateTime date)
    {
      m_dataset.SetDate(tag, date);
    }

    public void AddDateRange(DicomDataset.Tag tag, DateTime start, DateTime end)
    {
      // Fixed capacity and maximum of 1024 characters; a longer range string makes Append throw.
      StringBuilder s = new StringBuilder(1024, 1024);
      // MinValue and MaxValue mean an open bound, so a start-only range gives "start-" and an
      // end-only range gives "-end".
      if (start != DateTime.MinValue)
        s.Append(DicomDataset.GetDateTimeString(tag, start));
      s.Append("-");
      if (end != DateTime.MaxValue)
        s.Append(DicomDataset.GetDateTimeString(tag, end));

      AddParameter(tag, s.ToString());
    }

    private bool CheckForTag(ElementList list, uint tag)
    {
      Element e = list.Get(tag);
      if (e == null)
      {
        return false;
      }
      else
      {
        // A tag that is present with no values counts as unset.
        return e.VM > 0;
      }
    }

    internal ElementList GetQueryElements()
    {
      return m_elements;
    }
  }
}
