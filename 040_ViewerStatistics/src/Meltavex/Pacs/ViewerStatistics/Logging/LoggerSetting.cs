/*
 * Describes logging targets. Each LoggerSetting has an enable flag, one switch per message type, a
 * name and an output folder. LoggerSettings groups the NCC setting with additional settings and is
 * the shape written to XML. SupportsType accepts errors for any setting, whatever its switches or
 * enable flag. ReadConfiguration turns a text list of logging elements into switches, and
 * CreateDefaultLoggerSettings builds three disabled settings with their folders.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

namespace Meltavex.Pacs.ViewerStatistics.Logging
{
    [Serializable]
    public class LoggerSetting
    {
        private readonly int mId;
        /// <summary>
        /// This counter is shared by every instance and is never reset. IDs therefore depend on
        /// construction order in the process, including instances the XML serializer creates, and
        /// not on file content.
        /// </summary>
        private static int mInstanceCount;

        public LoggerSetting()
        {
            // The first setting created gets ID 0 and the next gets 1. Because ID has only a
            // getter, XmlSerializer does not write it.
            mId = mInstanceCount++;
            Enabled = false;
            StudyBrowserMenuEvents = false;
            StudyOpenCloseTimes = false;
            StudyOpenCloseStatistics = false;
            ViewerCommandEvents = false;
        }
        public int ID
        {
            get{return mId;}
        }  
        /// <summary>
        /// Enabled and Name are stored as XML attributes. The type switches and OutputDirectory are
        /// stored as child elements.
        /// </summary>
        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }
        public bool StudyBrowserMenuEvents { get; set; }
        public bool StudyOpenCloseTimes { get; set; }
        public bool StudyOpenCloseStatistics { get; set; }
        public bool ViewerCommandEvents { get; set; }
        [XmlAttribute("Name")]
        public string Name { get; set; }
        public string OutputDirectory { get; set;}

        public bool SupportsType(MessageTypes type)
        {
            // Errors pass for every setting. SupportsType ignores Enabled, so callers that need
            // the enable flag check it separately.
            if (type == MessageTypes.Errors)
            {
                return true;
            }
            if (type == MessageTypes.StudyBrowserMenuCommand && StudyBrowserMenuEvents )
            {
                return true;
            }
            if (type == MessageTypes.StudyOpenCloseTimes && StudyOpenCloseTimes)
            {
                return true;
            }
            if (type == MessageTypes.StudyOpenCloseStatistics && StudyOpenCloseStatistics)
            {
                return true;
            }
            if (type == MessageTypes.ViewerCommand && ViewerCommandEvents)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares only the enable flag and the four type switches. Name, OutputDirectory and ID
        /// are not compared. A null argument throws NullReferenceException.
        /// </summary>
        public bool IsSame(LoggerSetting newSetting)
        {
            if (Enabled != newSetting.Enabled)
            {
                return false;
            }
            if (StudyBrowserMenuEvents != newSetting.StudyBrowserMenuEvents)
            {
                return false;
            }
            if (StudyOpenCloseStatistics != newSetting.StudyOpenCloseStatistics)
            {
                return false;
            }
            if (StudyOpenCloseTimes != newSetting.StudyOpenCloseTimes)
            {
                return false;
            }
            if (ViewerCommandEvents != newSetting.ViewerCommandEvents)
            {
                return false;
            }
            return true;
        }

        public void ReadConfiguration(string loggingElements)
        {
            // Matching is by lower-cased substring, so case and element order do not matter.
            var loggingString = loggingElements.ToLower();
            if (loggingString.Contains("useractions.studybrowser"))
            {
                StudyBrowserMenuEvents = true;
            }
            if (loggingString.Contains("useractions.viewer"))
            {
                ViewerCommandEvents = true;
            }
            // A bare "useractions" turns on both user-action switches only when no dotted
            // "useractions." element appears anywhere.
            // "useractions;performance.studyopenclosetimes" sets both user-action switches and
            // only StudyOpenCloseTimes. "useractions,useractions.viewer" sets only
            // ViewerCommandEvents.
            if (loggingString.Contains("useractions") && !(loggingString.Contains("useractions.")))
            {
                StudyBrowserMenuEvents = true;
                ViewerCommandEvents = true;
            }
            if (loggingString.Contains("performance.studyopenclosetimes"))
            {
                StudyOpenCloseTimes = true;
            }
            if (loggingString.Contains("performance.studyopenclosestatsbymodality"))
            {
                StudyOpenCloseStatistics = true;
            }
            if (loggingString.Contains("performance") && (!loggingString.Contains("performance.")))
            {
                StudyOpenCloseTimes = true;
                StudyOpenCloseStatistics = true;
            }

            // "*" counts only when it is the whole string. Switches are only ever set to true
            // here, and Enabled is never touched.
            if (loggingString == "*")
            {
                StudyBrowserMenuEvents = true;
                ViewerCommandEvents = true;
                StudyOpenCloseTimes = true;
                StudyOpenCloseStatistics = true;
            }

        }
    }

    [Serializable]
    public class LoggerSettings
    {
        

        /// <summary>
        /// This list is built on the first AllSettings read and kept. Assigning NCCSetting or
        /// AdditionalSettings afterwards does not change what AllSettings returns.
        /// </summary>
        private List<LoggerSetting> mAllSettings;

        public LoggerSetting NCCSetting { get; set; }
        /// <summary>
        /// Each additional setting is written as a repeated AdditionalSetting element, with no
        /// wrapping list element.
        /// </summary>
        [XmlElement("AdditionalSetting")]
        public List<LoggerSetting> AdditionalSettings { get; set; }
       
        /// <summary>
        /// Excluded from XML because it only mirrors NCCSetting and AdditionalSettings.
        /// </summary>
        [XmlIgnore]
        public List<LoggerSetting> AllSettings
        {
            get
            {
                if (mAllSettings == null)
                {
                    mAllSettings = new List<LoggerSetting>();
                    if (NCCSetting != null)
                    {
                        mAllSettings.Add(NCCSetting);
                    }
                    if (AdditionalSettings != null)
                    {
                        mAllSettings.AddRange(AdditionalSettings);
                    }
                }
                return mAllSettings;
            }
        }

        public string StagingDirectory {get;set;}

        /// <summary>
        /// All three settings start disabled because the constructor clears every flag. The NCC log
        /// goes to a Logs folder under local application data, the other two go to the temp path,
        /// and staging goes to a Staging folder beside Logs.
        /// </summary>
        public void CreateDefaultLoggerSettings()
        {
            string appFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            NCCSetting = new LoggerSetting()
            {
                Name = "NCCLog",
                OutputDirectory = Path.Combine(appFolder, @"Meltavex\PacsViewer\Logs")
            };
            AdditionalSettings = new List<LoggerSetting>() {
                new LoggerSetting(){Name="OpenCloseStats", OutputDirectory = Path.GetTempPath()},
                new LoggerSetting(){Name="StudyBrowserMenuEvents", OutputDirectory = Path.GetTempPath()}    
            };
            StagingDirectory = Path.Combine(appFolder, @"Meltavex\PacsViewer\Staging");
        }
    }
}
