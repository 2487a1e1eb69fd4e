/*
 * Remotable front end, as a MarshalByRefObject, that passes each IAnonymizer call on to one static
 * Anonymizer built by the static constructor and shared by every service instance.
 */
using System;
using Meltavex.Instrumentation;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.Anonymizer
{
	public class AnonymizerService : MarshalByRefObject, IAnonymizer
	{
        public DicomFile AnonymizeImage(AnonymizeImageObject anonymizeImageObj)
        {
            return Data.AnonymizeImage(anonymizeImageObj);
        }

		private static readonly IAnonymizer Data;

		static AnonymizerService()
		{
			Data = new Anonymizer();
		}

		void IAnonymizer.AnonymizeStudyUidToTeachingStudy(string studyUid, TeachingFileMapInfo tfmi)
		{
			Data.AnonymizeStudyUidToTeachingStudy(studyUid, tfmi);
		}

		void IAnonymizer.UpdateTeachingFileMap(TeachingFileMapInfo tfmi)
		{
			Data.UpdateTeachingFileMap(tfmi);
		}
	}
}
