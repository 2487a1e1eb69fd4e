/*
 * Holds one filter entry per study filter type, keyed by that type, and prefills every listed type
 * with a FilterInfo whose Type matches its key. Callers read and replace entries through the
 * indexer, test keys with ContainsKey, and walk either the pairs or just the values. Clone builds
 * a fresh prefilled instance and then overwrites each entry with that entry's own Clone, so the
 * copy holds what each FilterInfo.Clone returns rather than the source's values as stored. The
 * class is marked serializable, so the whole set can be stored as one object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;

namespace Meltavex.Pacs.StudyBrowserView.Models.Filters
{
    /// <summary>
    /// [Serializable] lets runtime formatters store the private dictionary field; that kind of
    /// deserialization restores fields directly and does not run the constructor, so a deserialized
    /// instance has exactly the entries that were saved, not the prefill. Implementing the generic
    /// IEnumerable exposes the pairs to foreach and LINQ without handing out the dictionary itself.
    /// </summary>
    [Serializable]
    public class FilterData : IEnumerable<KeyValuePair<StudyFilterType, FilterInfo>>
    {
        /// <summary>
        /// Readonly fixes only the reference: entries can still be replaced or added through the
        /// indexer setter. Nothing ties a stored FilterInfo's Type to its key after construction,
        /// so storing an entry under a different type breaks the match the constructor sets up.
        /// </summary>
        private readonly Dictionary<StudyFilterType, FilterInfo> _filterDictionary;

        /// <summary>
        /// Every new instance, including the one Clone starts from, gets the full set of entries,
        /// so reading a listed type never fails on a freshly built object. If two listed
        /// StudyFilterType members shared one underlying value, the collection initializer's Add
        /// would throw ArgumentException here on the duplicate key.
        /// </summary>
        public FilterData()
        {
            // The initializer lists 38 filter types, from DataSources through
            // PreliminaryReadResult; each entry is a new FilterInfo with only Type set, leaving
            // its other members as FilterInfo's own initialization gives them. A filter type that
            // is not added here makes the indexer getter throw for that type on a new instance.
            _filterDictionary = new Dictionary<StudyFilterType, FilterInfo>()
                                      {
                                          {
                                              StudyFilterType.DataSources,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.DataSources
                                                  }
                                              },
                                          {
                                              StudyFilterType.TimeFrames,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.TimeFrames
                                                  }
                                              },
                                          {
                                              StudyFilterType.StudyLastStatusUpdate,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.StudyLastStatusUpdate
                                                  }
                                              },
                                          {
                                              StudyFilterType.Modalities,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.Modalities
                                                  }
                                              },
                                          {
                                              StudyFilterType.Radiologist,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.Radiologist
                                                  }
                                              },
                                          {
                                              StudyFilterType.ReferringPhysician,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.ReferringPhysician
                                                  }
                                              },
                                          {
                                              StudyFilterType.Statuses,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.Statuses
                                                  }
                                              },
                                          {
                                              StudyFilterType.PatientGroup,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.PatientGroup
                                                  }
                                              },
                                          {
                                              StudyFilterType.Institution,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.Institution
                                                  }
                                              },
                                          {
                                              StudyFilterType.StudyID,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.StudyID
                                                  }
                                              },
                                          {
                                              StudyFilterType.PatientId,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.PatientId
                                                  }
                                              },
                                          {
                                              StudyFilterType.LastName,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.LastName
                                                  }
                                              },
                                          {
                                              StudyFilterType.FirstName,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.FirstName
                                                  }
                                              },
                                          {
                                              StudyFilterType.AnatomicalArea,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.AnatomicalArea
                                                  }
                                              },
                                          {
                                              StudyFilterType.AccessionNumber,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.AccessionNumber
                                                  }
                                              },
                                          {
                                              StudyFilterType.HasKeyImages,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.HasKeyImages
                                                  }
                                              },
                                          {
                                              StudyFilterType.IsTeachingFile,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.IsTeachingFile
                                                  }
                                              },
                                          {
                                              StudyFilterType.Custom1,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.Custom1
                                                  }
                                              },
                                          {
                                              StudyFilterType.Custom2,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.Custom2
                                                  }
                                              },
                                          {
                                              StudyFilterType.Custom3,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.Custom3
                                                  }
                                              },
                                          {
                                              StudyFilterType.HasReport,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.HasReport
                                                  }
                                              },
                                          {
                                              StudyFilterType.HasNotes,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.HasNotes
                                                  }
                                              },
                                          {
                                              StudyFilterType.ProcedureStatus,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.ProcedureStatus
                                                  }
                                              },
                                          {
                                              StudyFilterType.Priority,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.Priority
                                                  }
                                              },
                                          {
                                              StudyFilterType.Facilities,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.Facilities
                                                  }
                                              },
                                          {
                                              StudyFilterType.BirthDate,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.BirthDate
                                                  }
                                              },
                                          {
                                              StudyFilterType.CurrentUser,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.CurrentUser
                                                  }
                                              },
                                          {
                                              StudyFilterType.IsAssigned,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.IsAssigned
                                                  }
                                              },
                                          {
                                              StudyFilterType.AssignedTo,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.AssignedTo
                                                  }
                                              },
                                          {
                                              StudyFilterType.Physician,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.Physician
                                                  }
                                              },
                                          {
                                              StudyFilterType.PathologicEntity,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.PathologicEntity
                                                  }
                                              },
                                          {
                                              StudyFilterType.OrganSystem,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.OrganSystem
                                                  }
                                              },
                                          {
                                              StudyFilterType.AnatomicLocation,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.AnatomicLocation
                                                  }
                                              },
                                          {
                                              StudyFilterType.PathologicCategory,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.PathologicCategory
                                                  }
                                              },
                                          {
                                              StudyFilterType.Difficulty,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.Difficulty
                                                  }
                                              },
                                          {
                                              StudyFilterType.Quality,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.Quality
                                                  }                                              
                                          },
                                          {
                                              StudyFilterType.IsStudyOfInterest,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.IsStudyOfInterest
                                                  }
                                          },
                                          {
                                              StudyFilterType.PreliminaryReadResult,
                                              new FilterInfo()
                                                  {
                                                      Type = StudyFilterType.PreliminaryReadResult
                                                  }
                                          }
                                      };
        }

        /// <summary>
        /// Direct access by filter type; the getter and setter follow Dictionary behaviour and add
        /// no checks of their own.
        /// </summary>
        public FilterInfo this[StudyFilterType filterType]
        {
            get
            {
                // Throws KeyNotFoundException for a type that is not in the dictionary, so a
                // caller that is unsure whether a type is present should test with ContainsKey
                // first.
                return _filterDictionary[filterType];
            }
            set
            {
                // Adds the entry when the type is missing and replaces it otherwise, so Count can
                // grow past the prefilled set; the value is stored as given, with no check that
                // its Type matches the key.
                _filterDictionary[filterType] = value;
            }
        }

        /// <summary>
        /// Returns the dictionary's live value collection rather than a copy: it reflects later
        /// writes through the indexer, and adding a new key while it is being enumerated makes that
        /// enumeration throw InvalidOperationException.
        /// </summary>
        public Dictionary<StudyFilterType, FilterInfo>.ValueCollection Values
        {
            get
            {
                // Because the collection belongs to the dictionary itself, its Count always equals
                // this instance's Count.
                return _filterDictionary.Values;
            }
        }

        /// <summary>
        /// Enumerates the underlying dictionary directly, yielding each type with its FilterInfo;
        /// Dictionary does not promise an order, so code should look entries up by key rather than
        /// rely on the sequence matching the constructor's listing.
        /// </summary>
        public IEnumerator<KeyValuePair<StudyFilterType, FilterInfo>> GetEnumerator()
        {
            return _filterDictionary.GetEnumerator();
        }

        /// <summary>
        /// The non-generic form forwards to the generic enumerator, so both kinds of foreach see
        /// the same pairs.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// On a constructed instance this is true for every prefilled type and for any extra type
        /// stored through the indexer; the class has no way to remove an entry, so once true it
        /// stays true.
        /// </summary>
        public bool ContainsKey(StudyFilterType filterType)
        {
            return _filterDictionary.ContainsKey(filterType);
        }

        /// <summary>
        /// 38 right after construction, since each listed type is added once; it rises only when
        /// the indexer setter stores a type outside that list.
        /// </summary>
        public int Count
        {
            get
            {
                return _filterDictionary.Count;
            }
        }

        /// <summary>
        /// Creates a new FilterData, so the copy starts with the same 38 prefilled keys, then
        /// replaces each one with the clone of the matching source entry.
        /// </summary>
        public FilterData Clone()
        {
            FilterData data = new FilterData();
            // Walking the source dictionary also carries over extra keys added through the
            // indexer, because the setter adds them to the copy; keys prefilled in the copy but
            // absent from a deserialized source keep their fresh defaults.
            foreach (var item in _filterDictionary)
            {
                // Each value's own Clone decides how deep the copy goes; if Clone throws for any
                // entry, the whole method throws and no partial copy is returned.
                data[item.Key] = item.Value.Clone();
            }
            return data;
        }
    }    
}
