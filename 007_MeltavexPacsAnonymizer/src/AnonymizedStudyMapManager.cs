/*
 * Maps hashed source identifiers for patients, studies, series and images to generated anonymized
 * replacements kept in database tables, reading an existing row or inserting a new one. Patient
 * rows come first: GetOrInsertStudySeries and GetOrInsertStudySeriesImage throw when
 * ReadAnonymizedPatientMapEntity finds no patient, so GetOrInsertAnonymizedPatient must run
 * beforehand. Study, series and image rows are keyed by their parent row's Id plus the source
 * hash, so the same hash under another patient or study gets its own mapping. The two composite
 * methods run inside a TransactionScope and flatten the entities into one
 * AnonymizeStudySeriesImageInfo. Each public method logs and rethrows any exception.
 */
using System;
using System.Linq;
using System.Transactions;
using Meltavex.Data.Helper;
using Meltavex.PACS.Services;
using Meltavex.Instrumentation;
using Meltavex.Common.DicomData;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Pacs.Anonymizer
{
	public class AnonymizedStudyMapManager
	{
		/// <summary>
		/// Created on first use through Tools and, being static, shared by every instance of this
		/// class for the life of the process.
		/// </summary>
		private static AnonymizerTools _anonymizerTools;
		private static AnonymizerTools Tools
		{
			get { return _anonymizerTools ?? (_anonymizerTools = new AnonymizerTools()); }
		}


		/// <summary>
		/// Returns the Anonymized Patient from the AnonymizedPatientMapEntity provided or 
		/// a null patient if a null entity is passed.
		/// </summary>
		/// <param name="entity">An AnonymizedPatientMapEntity to convert into an AnonymizedPatientInfo.</param>
		/// <returns>An AnonymizedPatientInfo</returns>
		private static AnonymizedPatientInfo AnonymizedPatientInfoHelper(AnonymizedPatientMapEntity entity)
		{
			// Returning null here lets callers pass a SingleOrDefault result straight in, so a
			// missing row yields a null patient info rather than an exception.
			if (entity == null)
			{
				return null;
			}

			return new AnonymizedPatientInfo
				   {
					   Patient = entity.Id,
					   SourcePatientHash = entity.SourcePatientHash,
					   AnonymizedPatientId = entity.AnonymizedPatientId,
					   AnonymizedPatientGroup = entity.AnonymizedPatientGroup,
					   AnonymizedFirstName = entity.AnonymizedFirstName,
					   AnonymizedLastName = entity.AnonymizedLastName,
					   AnonymizedPatientGender = entity.AnonymizedPatientGender,
					   AnonymizedBirthTime = entity.AnonymizedBirthTime
				   };
		}

		/// <summary>
		/// Flattens up to four entities into one info object; each missing entity leaves its Id
		/// fields at 0 and its string fields null. For example, GetOrInsertStudySeries passes a
		/// null image, so ImageId is 0 and SourceImageHash and AnonymizedImageUid are null. Only
		/// the patient's Id, hash, anonymized ID and group are copied, not the generated names,
		/// gender or birth time.
		/// </summary>
		private static AnonymizeStudySeriesImageInfo AnonymizeStudySeriesImageInfoHelper(AnonymizeStudySeriesImageInfo assiIn,
																						 AnonymizedPatientMapEntity patientEntity,
																		                 AnonymizedStudyMapEntity studyEntity,
																		                 AnonymizedSeriesMapEntity seriesEntity,
																		                 AnonymizedImageMapEntity imageEntity)
		{
			// A supplied object is changed in place and returned; each caller in this class passes
			// null, so a new object is built.
			var retObj = assiIn ?? new AnonymizeStudySeriesImageInfo();

			//If the object was passed in, overwrite everything with the new data regardless of nulls for the ids.
			retObj.Patient = patientEntity != null ? patientEntity.Id : 0;
			retObj.SourcePatientHash = patientEntity != null ? patientEntity.SourcePatientHash : null;
			retObj.AnonymizedPatientId = patientEntity != null ? patientEntity.AnonymizedPatientId : null;
			retObj.AnonymizedPatientGroup = patientEntity != null ? patientEntity.AnonymizedPatientGroup : null;

			retObj.StudyId = studyEntity != null ? studyEntity.Id : 0;
			retObj.SourceStudyHash = studyEntity != null ? studyEntity.SourceStudyHash : null;
			retObj.AnonymizedStudyUid = studyEntity != null ? studyEntity.AnonymizedStudyUid : null;
			retObj.AnonymizedStudyId = studyEntity != null ? studyEntity.AnonymizedStudyId : null;
			retObj.AnonymizedAccession = studyEntity != null ? studyEntity.AnonymizedAccession : null;

			retObj.SeriesId = seriesEntity != null ? seriesEntity.Id : 0;
			retObj.SourceSeriesHash = seriesEntity != null ? seriesEntity.SourceSeriesHash : null;
			retObj.AnonymizedSeriesUid = seriesEntity != null ? seriesEntity.AnonymizedSeriesUid : null;

			retObj.ImageId = imageEntity != null ? imageEntity.Id : 0;
			retObj.SourceImageHash = imageEntity != null ? imageEntity.SourceImageHash : null;
			retObj.AnonymizedImageUid = imageEntity != null ? imageEntity.AnonymizedImageUid : null;

			return retObj;
		}

		public AnonymizedPatientInfo ReadAnonymizedPatientInfo(string srcPatientHash)
		{
			try
			{
				AnonymizedPatientInfo retAnonymizedPatient = null;

				using (var anonCtx = new AnonymizedStudyContext())
				{
					// SingleOrDefault throws if more than one row shares the hash, and gives null
					// when none does, which the helper turns into a null result.
					retAnonymizedPatient = AnonymizedPatientInfoHelper(anonCtx.AnonymizedPatientMapEntities
				                                               .Where(pat => pat.SourcePatientHash == srcPatientHash)
				                                               .SingleOrDefault());
				}

				return retAnonymizedPatient;
			}
			catch (Exception e)
			{
				Logging.Default.Error("Exception in ReadAnonymizedPatientInfo.", e);
				throw;
			}
		}

		public PatientIdentifier ReadAnonymizedPatientIdentifierBySourceIdentifier(PatientIdentifier srcPatient)
		{
			PatientIdentifier retAnonymizedPatientIdentifier = null;

			try
			{
				using (var anonCtx = new AnonymizedStudyContext())
				{
					// The hash input is PatientID followed directly by PatientGroup with no
					// separator; it must be built the same way as the SourcePatientHash stored by
					// GetOrInsertAnonymizedPatient, which takes its hash from the caller. A null
					// srcPatient throws here and the exception is logged and rethrown.
					var patientHash = AnonymizerTools.UidStringToSha256HashString(srcPatient.PatientID + srcPatient.PatientGroup);

					var anonymizedPatient = anonCtx.AnonymizedPatientMapEntities.SingleOrDefault(x => x.SourcePatientHash == patientHash);
					if (anonymizedPatient != null)
					{
						retAnonymizedPatientIdentifier = new PatientIdentifier
						                                 {
							                                 PatientID = anonymizedPatient.AnonymizedPatientId, 
															 PatientGroup = anonymizedPatient.AnonymizedPatientGroup
						                                 };
					}
				}

				return retAnonymizedPatientIdentifier;
			}
			catch (Exception e)
			{
				Logging.Default.Error("Exception in ReadAnonymizedPatientIdentifierBySourceIdentifier.", e);
				throw;
			}
		}

		public AnonymizeStudySeriesImageInfo ReadAnonymizeStudySeriesImageInfoBySourceStudyPatientImage(string srcStudyHash, string srcImageHash, string srcPatientHash)
		{
			try
			{
				AnonymizeStudySeriesImageInfo retStudySeriesImageInfo = null;

				using (var anonCtx = new AnonymizedStudyContext())
				{
					AnonymizedStudyMapEntity studyEntity = null;
					AnonymizedSeriesMapEntity seriesEntity = null;
					AnonymizedImageMapEntity imageEntity = null;

					// Lookups chain downward: patient by hash, study by patient Id and hash, image
					// by study Id and hash, then series through the image's stored AnonSeriesId,
					// so the series is found only by way of the image.
					var patientEntity = anonCtx.AnonymizedPatientMapEntities.SingleOrDefault(x => x.SourcePatientHash == srcPatientHash);

					if (patientEntity != null)
					{
						studyEntity = anonCtx.AnonymizedStudyMapEntities.SingleOrDefault(x => x.AnonPatient == patientEntity.Id
						                                                                      && x.SourceStudyHash == srcStudyHash);

						if (studyEntity != null)
						{
							imageEntity = anonCtx.AnonymizedImageMapEntities.SingleOrDefault(x => x.AnonStudyId == studyEntity.Id
							                                                                      && x.SourceImageHash == srcImageHash);
						}

						if (imageEntity != null)
						{
							seriesEntity = anonCtx.AnonymizedSeriesMapEntities.SingleOrDefault(x => x.Id == imageEntity.AnonSeriesId);
						}
					}

					// Built even when a lookup fails, so the result is never null; an unknown
					// patient hash gives an object with Patient 0 and every hash and UID null.
					retStudySeriesImageInfo = AnonymizeStudySeriesImageInfoHelper(null, patientEntity, studyEntity, seriesEntity, imageEntity);
				}

				return retStudySeriesImageInfo;
			}
			catch (Exception e)
			{
				Logging.Default.Error("Exception in ReadAnonymizeStudySeriesImageInfoBySourceStudyPatientImage.", e);
				throw;
			}
		}

		public AnonymizedPatientMapEntity ReadAnonymizedPatientMapEntity(string srcPatientHash)
		{
			try
			{
				using (var anonCtx = new AnonymizedStudyContext())
				{
					// Opens its own context, separate from any caller's; when called inside a
					// caller's TransactionScope this second connection also enlists in that
					// ambient transaction.
					return anonCtx.AnonymizedPatientMapEntities.SingleOrDefault(x => x.SourcePatientHash == srcPatientHash);
				}
			}
			catch (Exception e)
			{
				Logging.Default.Error("Exception in ReadAnonymizedPatientMapEntity.", e);
				throw;
			}
		}

		public AnonymizedPatientInfo GetOrInsertAnonymizedPatient(string srcPatientHash, string srcPatientGender, DateTime srcBirthTime)
		{
			try
			{
				AnonymizedPatientInfo retAnonymizedPatient = null;

				using (var anonCtx = new AnonymizedStudyContext())
				{
					var anonymizedPatient = anonCtx.AnonymizedPatientMapEntities.SingleOrDefault(x => x.SourcePatientHash == srcPatientHash);

					if (anonymizedPatient == null)
					{
						//Patient not in mapping table yet.
						anonymizedPatient = new AnonymizedPatientMapEntity
						                    {
												SourcePatientHash = srcPatientHash,
							                    AnonymizedPatientId = AnonymizerTools.UniqueIdWithPrefixSuffix("ANON", null),
							                    AnonymizedPatientGroup = Tools.RandomPatientGroup(),
							                    AnonymizedFirstName = srcPatientGender.Contains("F") ? Tools.RandomFemaleName() : Tools.RandomMaleName(),
												AnonymizedLastName = Tools.RandomLastName(),
												AnonymizedPatientGender = srcPatientGender,
												AnonymizedBirthTime = AnonymizerTools.RandomDateOfBirthBasedOnOriginal(srcBirthTime)
						                    };

						anonCtx.AnonymizedPatientMapEntities.InsertOnSubmit(anonymizedPatient);

						// The row is saved at once; this method opens no TransactionScope of its
						// own, so the patient row is not undone by a later failure in the study or
						// series methods.
						anonCtx.SubmitChanges();
					}

					retAnonymizedPatient = AnonymizedPatientInfoHelper(anonymizedPatient);
				}

				return retAnonymizedPatient;
			}
			catch (Exception e)
			{
				Logging.Default.Error("Exception in GetOrInsertAnonymizedPatient.", e);
				throw;
			}
		}

		/// <summary>
		/// Works on the caller's context so its insert runs inside the caller's transaction; an
		/// exception is logged here and then again by the public method that rethrows it.
		/// </summary>
		private AnonymizedStudyMapEntity GetOrInsertAnonymizedStudy(AnonymizedStudyContextBase anonCtx,
		                                                            long srcPatient,
		                                                            string srcStudyHash)
		{
			try
			{
				AnonymizedStudyMapEntity anonymizedStudy = null;

				anonymizedStudy = anonCtx.AnonymizedStudyMapEntities.SingleOrDefault(x => x.AnonPatient == srcPatient
				                                                                          && x.SourceStudyHash == srcStudyHash);

				if (anonymizedStudy == null)
				{
					anonymizedStudy = new AnonymizedStudyMapEntity
					                  {
						                  AnonPatient = srcPatient,
						                  SourceStudyHash = srcStudyHash,
						                  AnonymizedStudyUid = DicomDataset.GenerateUID(),
						                  AnonymizedStudyId = AnonymizerTools.UniqueIdWithSizePrefixSuffix(10, "ANON", null),
						                  AnonymizedAccession = AnonymizerTools.RandomAccession(),
						                  CreatedOnDate = DateTime.UtcNow
					                  };

					anonCtx.AnonymizedStudyMapEntities.InsertOnSubmit(anonymizedStudy);
					// Saving now puts the row in the database before the series and image steps
					// use studyEntity.Id within the same transaction.
					anonCtx.SubmitChanges();
				}

				return anonymizedStudy;
			}
			catch (Exception e)
			{
				Logging.Default.Error("Exception in GetOrInsertAnonymizedStudy.", e);
				throw;
			}
		}

		private AnonymizedSeriesMapEntity GetOrInsertAnonymizedSeries(AnonymizedStudyContextBase anonCtx,
		                                                              long studyId,
		                                                              string srcSeriesHash)
		{
			try
			{
				AnonymizedSeriesMapEntity anonymizedSeries = null;

				// Keyed by the parent study's Id and the series hash, so the same series hash
				// under two different studies gets two rows.
				anonymizedSeries = anonCtx.AnonymizedSeriesMapEntities.SingleOrDefault(x => x.AnonStudyId == studyId
				                                                                            && x.SourceSeriesHash == srcSeriesHash);

				if (anonymizedSeries == null)
				{
					anonymizedSeries = new AnonymizedSeriesMapEntity
					                   {
						                   AnonStudyId = studyId,
						                   SourceSeriesHash = srcSeriesHash,
						                   AnonymizedSeriesUid = DicomDataset.GenerateUID()
					                   };

					anonCtx.AnonymizedSeriesMapEntities.InsertOnSubmit(anonymizedSeries);
					anonCtx.SubmitChanges();
				}

				return anonymizedSeries;
			}
			catch (Exception e)
			{
				Logging.Default.Error("Exception in GetOrInsertAnonymizedSeries.", e);
				throw;
			}
		}

		private AnonymizedImageMapEntity GetOrInsertAnonymizedImage(AnonymizedStudyContextBase anonCtx,
		                                                            long studyId,
		                                                            long seriesId,
		                                                            string srcImageHash)
		{
			try
			{
				AnonymizedSeriesMapEntity anonymizedSeries = null;
				AnonymizedImageMapEntity anonymizedImage = null;

				// A seriesId of 0 means no series; a series is accepted only if it belongs to the
				// same study, so an Id from another study leaves anonymizedSeries null.
				if (seriesId > 0)
				{
					anonymizedSeries = anonCtx.AnonymizedSeriesMapEntities.SingleOrDefault(x => x.Id == seriesId
					                                                                            && x.AnonStudyId == studyId);
				}

				// The image is matched by study and image hash only, not by series, so one image
				// hash within a study maps to a single row whichever series is passed.
				anonymizedImage = anonCtx.AnonymizedImageMapEntities.SingleOrDefault(x => x.AnonStudyId == studyId
				                                                                          && x.SourceImageHash == srcImageHash);

				if (anonymizedImage == null)
				{
					anonymizedImage = new AnonymizedImageMapEntity
					                  {
						                  AnonStudyId = studyId,
						                  AnonSeriesId = anonymizedSeries != null ? anonymizedSeries.Id : 0,
						                  SourceImageHash = srcImageHash,
						                  AnonymizedImageUid = DicomDataset.GenerateUID()
					                  };

					anonCtx.AnonymizedImageMapEntities.InsertOnSubmit(anonymizedImage);
					anonCtx.SubmitChanges();
				}
				else if (anonymizedSeries != null)
				{
					anonymizedImage.AnonSeriesId = anonymizedSeries.Id;
					anonCtx.SubmitChanges();
				}

				return anonymizedImage;
			}
			catch (Exception e)
			{
				Logging.Default.Error("Exception in GetOrInsertAnonymizedImage.", e);
				throw;
			}
		}

		public AnonymizeStudySeriesImageInfo GetOrInsertStudySeries(string orgPatientHash,
		                                                            string orgStudyUidHash,
		                                                            string orgSeriesUidHash)
		{
			try
			{
				AnonymizeStudySeriesImageInfo retStudySeriesImageInfo = null;

				// All three hashes are required; any empty one returns null before the database is
				// touched.
				if (String.IsNullOrEmpty(orgStudyUidHash) || String.IsNullOrEmpty(orgPatientHash) || String.IsNullOrEmpty(orgSeriesUidHash))
				{
					return null;
				}

				// If anything throws before Complete, disposing the scope rolls back the study and
				// series rows inserted through anonCtx.
				using (var trans = new TransactionScope())
				{
					using (var anonCtx = new AnonymizedStudyContext())
					{
						// Read through a separate context from anonCtx, via
						// ReadAnonymizedPatientMapEntity.
						var patientEntity = ReadAnonymizedPatientMapEntity(orgPatientHash);

						if (patientEntity == null)
						{
							// The patient row must already exist; this method never creates one.
							throw new Exception("Anonymized Patient not defined.");
						}

						var studyEntity = GetOrInsertAnonymizedStudy(anonCtx, patientEntity.Id, orgStudyUidHash);

						var seriesEntity = GetOrInsertAnonymizedSeries(anonCtx, studyEntity.Id, orgSeriesUidHash);

						// Complete only marks the work for commit, which happens when the scope is
						// disposed; the helper call after it just copies values already in memory.
						trans.Complete();

						retStudySeriesImageInfo = AnonymizeStudySeriesImageInfoHelper(null, patientEntity, studyEntity, seriesEntity, null);
					}
				}

				return retStudySeriesImageInfo;
			}
			catch (Exception e)
			{
				Logging.Default.Error("Exception in GetOrInsertStudySeries.", e);
				throw;
			}
		}

		public AnonymizeStudySeriesImageInfo GetOrInsertStudySeriesImage(string orgPatientHash,
		                                                                 string orgStudyUidHash,
		                                                                 string orgSeriesUidHash,
		                                                                 string orgImageUidHash)
		{
			try
			{
				AnonymizeStudySeriesImageInfo retStudySeriesImageInfo = null;

				// Unlike GetOrInsertStudySeries, the series hash is optional here; only the
				// patient, study and image hashes are required.
				if (String.IsNullOrEmpty(orgPatientHash) || String.IsNullOrEmpty(orgStudyUidHash) || String.IsNullOrEmpty(orgImageUidHash))
				{
					return null;
				}

				using (var trans = new TransactionScope())
				{
					using (var anonCtx = new AnonymizedStudyContext())
					{
						var patientEntity = ReadAnonymizedPatientMapEntity(orgPatientHash);

						if (patientEntity == null)
						{
							throw new Exception("Anonymized Patient not defined.");
						}

						var studyEntity = GetOrInsertAnonymizedStudy(anonCtx, patientEntity.Id, orgStudyUidHash);
						AnonymizedSeriesMapEntity seriesMapEntity = null;

						// With an empty series hash no series row is created, and the image keeps
						// its existing series link or is stored with AnonSeriesId 0.
						if (!String.IsNullOrEmpty(orgSeriesUidHash))
						{
							seriesMapEntity = GetOrInsertAnonymizedSeries(anonCtx, studyEntity.Id, orgSeriesUidHash);
						}

						var imageEntity = GetOrInsertAnonymizedImage(anonCtx, studyEntity.Id, seriesMapEntity != null ? seriesMapEntity.Id : 0, orgImageUidHash);

						trans.Complete();

						retStudySeriesImageInfo = AnonymizeStudySeriesImageInfoHelper(null, patientEntity, studyEntity, seriesMapEntity, imageEntity);
					}
				}

				return retStudySeriesImageInfo;
			}
			catch (Exception e)
			{
				Logging.Default.Error("Exception in GetOrInsertStudySeriesImage().", e);
				throw;
			}
		}
	}
}
