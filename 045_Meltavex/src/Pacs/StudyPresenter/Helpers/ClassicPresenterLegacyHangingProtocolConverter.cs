/*
 * Turns stored legacy hanging protocol preferences into SeriesStudyPresenter hanging protocol
 * models keyed by instance UID. Convert picks one source. When the preferences hold no new-style
 * protocol list, it rebuilds protocols from HpList, the modality favorites lists and the
 * enumerated settings, whose layouts may be space-separated token strings. Otherwise it maps each
 * stored protocol field by field. Both paths fill the _hangingProtocols dictionary, which Convert
 * recreates on each call. Three passes then fill gaps in all results: default instance-number
 * sorting, presentation group numbers, and labels for filtered display sets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;

using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Common.DicomData;
using Meltavex.Dicom;
using Meltavex.Pacs.Documents;
using static Meltavex.Pacs.Documents.Documents;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocolStudyPresenter;
using Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.SeriesStudyPresenter.Models;
using Modality = Meltavex.Dicom.Modality;

namespace Meltavex.Pacs.StudyPresenter.Helpers
{
	#region ClassicPresenterLegacyHangingProtocolConverter

	/// <summary>
	/// Convert resets the shared dictionary at its start, so an instance can be reused for
	/// successive calls, but two calls must not overlap on the same instance.
	/// </summary>
	internal sealed class ClassicPresenterLegacyHangingProtocolConverter
	{
		/// <summary>
		/// Results of the current Convert call, keyed by InstanceUid. Dictionary.Add throws on a
		/// repeated key, so each path either checks ContainsKey first or relies on UIDs being
		/// distinct. The returned Values collection is a view of this dictionary instance; a later
		/// Convert assigns a new dictionary, leaving earlier results untouched.
		/// </summary>
		private Dictionary<Uid, SeriesStudyPresenter.Models.HangingProtocol> _hangingProtocols;

		/// <summary>
		/// Selects the source by whether preferences.HangingProtocols has entries. In the new-style
		/// branch, a protocol whose first definition has Modality.Unknown is dropped, ElementAt(0)
		/// throws if a protocol has no definitions, and two protocols with one UID make Add throw.
		/// The default image set is added only on the legacy branch, because the new-style branch
		/// copies image sets from the stored protocols.
		/// </summary>
		public IEnumerable<SeriesStudyPresenter.Models.HangingProtocol> Convert(
			HangingProtocolPreferences preferences)
		{

			_hangingProtocols = new Dictionary<Uid, SeriesStudyPresenter.Models.HangingProtocol>();

			if (preferences.HangingProtocols == null || preferences.HangingProtocols.Count == 0)
			{
				// AddImageSetDefinitions must follow this, so that display sets created with
				// ImageSetNumber 1 have an image set to refer to.
				ConvertLegacyPreferences(preferences);
				AddImageSetDefinitions(_hangingProtocols.Values);
			}
			else
			{
				foreach (var preference in preferences.HangingProtocols)
				{
					if (preference.DefinitionSequence.ElementAt(0).Modality != Modality.Unknown)
					{
						var hp = ConvertLegacyHangingProtocol(preference);
						_hangingProtocols.Add(hp.InstanceUid, hp);
					}
				}
			}

			// These passes run on both branches and in this order. Sorting is added only where a
			// display set has none, so sorting operations carried over from stored protocols are
			// kept.
			CreateDefaultSortingOperation(_hangingProtocols.Values);
			// Numbers layout pairs that still have Number 0, such as those appended from favorites
			// lists.
			ConvertDislaySetsSequence(_hangingProtocols.Values);
			CreateDefaultLabelsForFilteredDisplaySets(_hangingProtocols.Values);

			return _hangingProtocols.Values;
		}


		#region Helpers to convert legacy hanging protocol preferences to 7.3 hanging protocols

		/// <summary>
		/// Runs ConvertHpList before ConvertModalityFavoritesList. The latter enumerates settings
		/// into the same dictionary and then appends favorites to every protocol present, including
		/// those taken from HpList. A UID already present is skipped, so the first occurrence wins.
		/// </summary>
		void ConvertLegacyPreferences(HangingProtocolPreferences preferences)
		{
			foreach (SeriesStudyPresenter.Models.HangingProtocol hp in ConvertHpList(preferences))
			{
				if (!_hangingProtocols.ContainsKey(hp.InstanceUid))
				{
					_hangingProtocols.Add(hp.InstanceUid, hp);
				}
			}

			ConvertModalityFavoritesList(preferences, 
				_hangingProtocols.Values);
		}

		/// <summary>
		/// Builds a map from list name to displays, then adds settings-based protocols through
		/// OnEnumSettingsCallback. It then gives each protocol one extra layout pair per favorite
		/// whose list name equals one of its definitions' modality text. Favorites are read only
		/// when both ModalityFavoritesList and DisplaysPool are non-null.
		/// </summary>
		void ConvertModalityFavoritesList(
			HangingProtocolPreferences legacyPrefs,
			IEnumerable<SeriesStudyPresenter.Models.HangingProtocol> hangingProtocols)
		{
			Dictionary<String, List<HangingProtocolDisplay>> favoritesByModality = new Dictionary<string, List<HangingProtocolDisplay>>();

			Dictionary<Guid, HangingProtocolDisplay> displaysByGuid = null;
			if (legacyPrefs.DisplaysPool != null)
			{
				// The first display with a given Guid wins; later duplicates in the pool are
				// ignored.
				displaysByGuid = new Dictionary<Guid, HangingProtocolDisplay>();
				foreach (var displayItem in legacyPrefs.DisplaysPool)
				{
					if (!displaysByGuid.ContainsKey(displayItem.Guid))
					{
						displaysByGuid.Add(displayItem.Guid, displayItem);
					}
				}
			}

			// When upgrading from 2.4.1, there is no modality favorites list
			if (legacyPrefs.ModalityFavoritesList != null && displaysByGuid != null)
			{
				// A list whose name repeats replaces the earlier list of that name.
				foreach (GuidArrayHolder holder in legacyPrefs.ModalityFavoritesList)
				{
					if (holder.ListName != Strings.R_HangingProtocolManager0001)    //MR::HangingProtocolDefault
					{
						// I am pretty sure these are individual modality lists.
						favoritesByModality[holder.ListName] = new List<HangingProtocolDisplay>();
						foreach (var guid in holder.Guids)
						{
							// A guid that is not in the pool makes the dictionary indexer throw
							// KeyNotFoundException.
							favoritesByModality[holder.ListName].Add(displaysByGuid[guid]);
						}
					}
				}
			}

			// Enumerate the legacy hanging protocol preferences
			legacyPrefs.EnumSettings(OnEnumSettingsCallback);

			// Enumerate the favorite lists, adding the matching ones to each of the hanging protocols
			foreach ( var hp in _hangingProtocols.Values )
			{
				foreach ( var definition in hp.DefinitionSequence )
				{
					// The dictionary uses the default string comparer, so the match is exact and
					// case-sensitive: a definition with modality text "CT" picks up the list named
					// "CT" and not one named "ct".
					if ( favoritesByModality.ContainsKey(definition.Modality.ToString()))
					{
						var favoritesList = favoritesByModality[definition.Modality.ToString()];
						
						foreach (var favorite in favoritesList)
						{
							// Each favorite is converted anew for each protocol, so protocols do
							// not share a layout object. The pair keeps Number 0 until
							// ConvertDislaySetsSequence numbers it.
							DisplaySetPresentationGroupPair gp = new DisplaySetPresentationGroupPair
							{
								SingleStudyLayout = ConvertLegacyHangingProtocolDisplay(favorite)
							};

							hp.LayoutsSequence.Add(gp);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds one protocol per enumerated legacy setting. With an anatomical area, it adds a
		/// definition for the area and one for each alias whose realName matches it ignoring case.
		/// For example, area "Chest" with an alias entry of realName "CHEST" and alias "Thorax"
		/// yields definitions for Chest and Thorax, each carrying the modality when one is set. The
		/// layout comes from the setting's study protocol string.
		/// </summary>
		private bool OnEnumSettingsCallback(Setting setting)
		{
			SeriesStudyPresenter.Models.HangingProtocol hp = new SeriesStudyPresenter.Models.HangingProtocol();
			string modality = string.Empty;

			if ((setting.bodyPart.Modality != null) &&
				(setting.bodyPart.Modality.Length > 0))
			{
				modality = setting.bodyPart.Modality;
			}

			if ((setting.bodyPart.AnatomicalArea != null) &&
				(setting.bodyPart.AnatomicalArea.Length > 0))
			{

				StudyTypeDefinition definition = new StudyTypeDefinition();
				// An empty or whitespace modality leaves the definition's Modality at its default.
				if (!string.IsNullOrWhiteSpace(modality))
				{
					definition.Modality = modality;
				}
				definition.StudyDescription = setting.bodyPart.AnatomicalArea;
				hp.DefinitionSequence.Add(definition);

				// The aliases come from the application-wide general preferences; String.Compare
				// with ignoreCase true compares under the current culture.
				foreach (Alias alias in App.Instance.Preferences.General.AnatomicalAreaAliases)
				{
					if (String.Compare(setting.bodyPart.AnatomicalArea, alias.realName, true) == 0)
					{
						definition = new StudyTypeDefinition();
						if (!string.IsNullOrWhiteSpace(modality))
						{
							definition.Modality = modality;
						}
						definition.StudyDescription = alias.alias;
						hp.DefinitionSequence.Add(definition);
					}
				}
			}

			// A null study protocol string throws ArgumentNullException here, before the protocol
			// is stored.
			FillHangingProtocolWithDisplaySetsFromLegacyHangingProtocolDefinition(hp, setting.studyProtocol.studyProtocol);

			// Add throws if the UID is already present. The stored entry is the same object, so
			// the fallback definition added below still shows up in it.
			_hangingProtocols.Add(hp.InstanceUid, hp);

			// Without an anatomical area, a modality-only definition is the fallback. With neither
			// area nor modality, the protocol has no definitions and matches no favorites list.
			if (hp.DefinitionSequence.Count == 0 && !string.IsNullOrWhiteSpace(modality))
			{
				StudyTypeDefinition definition = new StudyTypeDefinition
				{
					Modality = modality
				};
				hp.DefinitionSequence.Add(definition);
			}

			return true;
		}

		/// <summary>
		/// Parses the legacy layout string into one presentation group and appends it to the
		/// protocol as a single-study layout pair.
		/// </summary>
		void FillHangingProtocolWithDisplaySetsFromLegacyHangingProtocolDefinition(
			SeriesStudyPresenter.Models.HangingProtocol hangingProtocol,
			string legacyDefinition)
		{
			List<string> stringList = CreateHPDefinitionStringList(legacyDefinition);

			DisplaySetPresentationGroupPair gp = new DisplaySetPresentationGroupPair
			{
				SingleStudyLayout = CreateDisplaySets(stringList)
			};

			hangingProtocol.LayoutsSequence.Add(gp);
		}

		/// <summary>
		/// Splits on single spaces without dropping empty entries, so a doubled space yields an
		/// empty token that a later int.Parse or double.Parse rejects with FormatException. For
		/// example, "1 False 0" becomes ["1", "False", "0"].
		/// </summary>
		private List<string> CreateHPDefinitionStringList(string legacyDefinition)
		{
			if (legacyDefinition == null)
			{
				throw new ArgumentNullException(Strings.R_HangingProtocolManager0004);  //MR::preferences==null
			}

			List<string> stringList = new List<string>();

			foreach (string s in legacyDefinition.Split(' '))
			{
				stringList.Add(s);
			}

			return stringList;
		}

		/// <summary>
		/// This method changes the contents of the stringList.
		/// </summary>
		/// <param name="stringList"></param>
		/// <returns></returns>
		private DisplaySetPresentationGroupDefinition CreateDisplaySets(List<string> stringList)
		{
			// Consumes the token list front to back in a fixed order: the display-set count, the
			// region tree read by ExtractDisplayRegions, one skipped flag token, then six tokens
			// per display set for ExtractImageLayout. Each display set gets one tiled image box
			// and refers to image set 1. A count of 0 means one full-screen display set, and then
			// no region tokens follow the count. Too few tokens makes the list indexer throw
			// ArgumentOutOfRangeException.
			DisplaySetPresentationGroupDefinition layout = new DisplaySetPresentationGroupDefinition
			{
				Number = 1
			};

			// Invariant culture keeps number parsing independent of the machine's locale, so "0.5"
			// always uses a dot.
			int numDisplaySets = int.Parse(stringList[0], NumberFormatInfo.InvariantInfo);
			stringList.RemoveAt(0);

			if (numDisplaySets == 0)
			{
				// The box covers the whole normalized unit square; all regions here use 0..1
				// coordinates.
				ImageBoxDefinition ib = new ImageBoxDefinition
				{
					LayoutType = ImageBoxLayoutType.Tiled,
					SpatialPosition = new RectangleF(0f, 0f, 1f, 1f)
				};

				DisplaySetDefinition ds = new DisplaySetDefinition
				{
					ImageSetNumber = 1
				};

				ds.ImageBoxesSequence.Add(ib);

				layout.DisplaySetsSequence.Add(ds);
			}
			else
			{
				List<RectangleF> displayRegions = ExtractDisplayRegions(
					numDisplaySets,
					new RectangleF(0f, 0f, 1f, 1f),
					stringList);

				// One display set per leaf region, in the depth-first order the regions were
				// returned.
				foreach (RectangleF region in displayRegions)
				{
					ImageBoxDefinition ib = new ImageBoxDefinition
					{
						LayoutType = ImageBoxLayoutType.Tiled,
						SpatialPosition = region
					};

					DisplaySetDefinition ds = new DisplaySetDefinition
					{
						ImageSetNumber = 1
					};

					ds.ImageBoxesSequence.Add(ib);

					layout.DisplaySetsSequence.Add(ds);
				}
			}

			//The next token is a bool, reserved as isvertical for future development.
			stringList.RemoveAt(0);

			// Extract imagelayout settings (tilesize and eventually other settings)
			ExtractImageLayout(layout, stringList);

			return layout;
		}

		/// <summary>
		/// This method changes the contents of the stringList.
		/// </summary>
		/// <param name="numDisplaySets"></param>
		/// <param name="region"></param>
		/// <param name="stringList"></param>
		/// <returns></returns>
		private List<RectangleF> ExtractDisplayRegions(int numDisplaySets, RectangleF region, List<string> stringList)
		{
			// Reads one level of a recursive region tree: an orientation flag, then numDisplaySets
			// − 1 cumulative split points as fractions of the region, then one child count per
			// display. True stacks displays top to bottom by splitting the height; false places
			// them left to right by splitting the width. Leaves come back depth-first, and that
			// order fixes both the display-set order and which image-layout tokens each set
			// receives.
			if (numDisplaySets == 0)
				throw new ArgumentOutOfRangeException(Strings.R_HangingProtocolManager0005);

			List<RectangleF> rectList = new List<RectangleF>();

			//The next token is a bool.
			bool b = Boolean.Parse(stringList[0]);
			// Boolean.Parse accepts "True" or "False" in any letter case and throws
			// FormatException on anything else.
			stringList.RemoveAt(0);

			//The next n tokens are the percentages of this display.
			double[] percents = new double[numDisplaySets - 1];
			// Split points are cumulative boundaries, not sizes: display i ends at percents[i] of
			// the region's size, and the last display takes whatever remains.
			for (int i = 0; i < percents.Length; ++i)
			{
				percents[i] = Double.Parse(stringList[0], NumberFormatInfo.InvariantInfo);
				stringList.RemoveAt(0);
			}

			//Determine the region of each display within the available region.
			float w = 0;
			float h = 0;
			// With region (0,0,1,1), two displays, flag False and split 0.5, the first display
			// gets X 0 and width 0.5, and w becomes 0.5. The second gets X 0.5 and width 1 − 0.5 =
			// 0.5. The offsets w and h are relative to the region, whose origin is added back for
			// X and Y.
			for (int i = 0; i < numDisplaySets; ++i)
			{
				RectangleF r = new RectangleF();
				r.X = w + region.X;
				r.Y = h + region.Y;
				if (b)
				{
					r.Width = region.Width;
					if (i < percents.Length)
					{
						r.Height = (float)(percents[i] * region.Height) - h;
						h = (float)(percents[i] * region.Height);
					}
					else
					{
						r.Height = region.Height - h;
					}
				}
				else
				{
					r.Height = region.Height;
					if (i < percents.Length)
					{
						r.Width = (float)(percents[i] * region.Width) - w;
						w = (float)(percents[i] * region.Width);
					}
					else
					{
						r.Width = region.Width - w;
					}
				}
				rectList.Add(r);
			}

			//Get the regions of all subordinate displays.
			List<RectangleF> allRectList = new List<RectangleF>();
			// A child count of 0 keeps the display as a leaf. A positive count recurses into that
			// display's rectangle, which consumes its own tokens. For example, "2 True 0.3 0 2
			// False 0.5 0 0" gives (0,0,1,0.3), then (0,0.3,0.5,0.7) and (0.5,0.3,0.5,0.7).
			for (int i = 0; i < numDisplaySets; ++i)
			{
				int count = int.Parse(stringList[0], NumberFormatInfo.InvariantInfo);
				stringList.RemoveAt(0);
				if (count == 0)
				{
					allRectList.Add(rectList[i]);
				}
				else
				{
					allRectList.AddRange(ExtractDisplayRegions(count, rectList[i], stringList));
				}
			}

			return allRectList;
		}

		/// <summary>
		/// This method changes the contents of the stringList.
		/// </summary>
		/// <param name="display"></param>
		/// <param name="stringList"></param>
		private void ExtractImageLayout(DisplaySetPresentationGroupDefinition display, List<string> stringList)
		{
			// Reads six tokens per display set, in display-set order: rows, columns, then four
			// that are discarded. Each display set's first image box gets a tile grid of columns
			// by rows; for example, tokens "2 3" give TileDimensions of width 3 and height 2.
			// CreateDisplaySets gives each display set exactly one image box, so index 0 exists.
			if (display == null)
				throw new ArgumentNullException(Strings.R_HangingProtocolManager0006);

			if (stringList == null)
				throw new ArgumentNullException(Strings.R_HangingProtocolManager0007);

			foreach (DisplaySetDefinition displaySet in display.DisplaySetsSequence)
			{
				int rows = int.Parse(stringList[0], NumberFormatInfo.InvariantInfo);
				stringList.RemoveAt(0);
				int columns = int.Parse(stringList[0], NumberFormatInfo.InvariantInfo);
				stringList.RemoveAt(0);

				//The next tokens are for future development.
				stringList.RemoveAt(0);
				stringList.RemoveAt(0);
				stringList.RemoveAt(0);
				stringList.RemoveAt(0);

				Size tileSize = new Size(columns, rows);
				displaySet.ImageBoxesSequence[0].TileDimensions = tileSize;
			}
		}

		/// <summary>
		/// Takes the base HangingProtocolDefinition type but casts each item to the model
		/// HangingProtocol; Convert passes only model protocols, so the cast holds. Display sets
		/// without a sorting operation get the default, in both single- and multi-study layouts.
		/// </summary>
		private void CreateDefaultSortingOperation(IEnumerable<Pacs.HangingProtocol.HangingProtocolDefinition> hangingProtocols)
		{
			foreach(var holder in hangingProtocols)
			{
				var hp = (SeriesStudyPresenter.Models.HangingProtocol)holder;
				foreach(var presentationGroupPair in hp.LayoutsSequence)
				{
					if(presentationGroupPair.SingleStudyLayout != null)
					{
						foreach(var displaySet in presentationGroupPair.SingleStudyLayout.DisplaySetsSequence)
						{
							if(displaySet.SortingOperationsSequence.Count == 0)
							{
								AddDefaultSortingOperation(displaySet);
							}
						}
					}
					if(presentationGroupPair.MultiStudyLayout != null)
					{
						foreach(var displaySet in presentationGroupPair.MultiStudyLayout.DisplaySetsSequence)
						{
							if(displaySet.SortingOperationsSequence.Count == 0)
							{
								AddDefaultSortingOperation(displaySet);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sorts by the DICOM Instance Number attribute, an IS (integer string) value, using its
		/// first value and increasing order.
		/// </summary>
		private void AddDefaultSortingOperation(DisplaySetDefinition ds)
		{
			var sortingOperation = new HangingProtocol.SortingOperation()
			{
				SortByCategory = Common.DicomData.SortByCategory.NA,
				SelectorAttribute = new HangingProtocol.SelectorAttribute()
				{
					Attribute = (uint)(VrDictionary.Tags.InstanceNumber),
					AttributeVR = VR.IS,
					ValueNumber = 1
				},
				SortDirection = Common.DicomData.SortingDirection.Increasing
			};

			ds.SortingOperationsSequence.Add(sortingOperation);
		}

		/// <summary>
		/// Gives every layout pair still numbered 0 its 1-based position in the protocol's
		/// LayoutsSequence. The counter advances for every pair, numbered or not, so pairs numbered
		/// 0, 5 and 0 become 1, 5 and 3.
		/// </summary>
		private void ConvertDislaySetsSequence(IEnumerable<SeriesStudyPresenter.Models.HangingProtocol> hangingProtocols)
		{
			foreach (var hp in hangingProtocols)
			{
				uint gpNumber = 1;
				foreach (var presentationGroupPair in hp.LayoutsSequence)
				{
					// Set Presentation group number. It is required by DB but was absent in previous versions of PacsViewer.
					if (presentationGroupPair.Number == 0)
					{
						presentationGroupPair.Number = gpNumber;
					}

					if (presentationGroupPair.SingleStudyLayout != null)
					{
						if (presentationGroupPair.SingleStudyLayout.DisplaySetsSequence == null ||
							presentationGroupPair.SingleStudyLayout.DisplaySetsSequence.Count == 0)
						{
							// Set Display Set Presentation group number.
							presentationGroupPair.SingleStudyLayout.Number = gpNumber;
							foreach (var displaySet in presentationGroupPair.SingleStudyLayout.DisplaySetsSequence)
							{
								presentationGroupPair.SingleStudyLayout.DisplaySetsSequence.Add(displaySet);
							}
						}
					}

					if (presentationGroupPair.MultiStudyLayout != null)
					{
						if (presentationGroupPair.MultiStudyLayout.DisplaySetsSequence == null ||
							presentationGroupPair.MultiStudyLayout.DisplaySetsSequence.Count == 0)
						{
							// Set Display Set Presentation group number.
							presentationGroupPair.MultiStudyLayout.Number = gpNumber;
							foreach (var displaySet in presentationGroupPair.MultiStudyLayout.DisplaySetsSequence)
							{
								presentationGroupPair.MultiStudyLayout.DisplaySetsSequence.Add(displaySet);
							}
						}
					}

					gpNumber++;
				}
			}
		}

		private void ConvertImageBoxesSequence(IEnumerable<SeriesStudyPresenter.Models.HangingProtocol> hangingProtocols)
	    {
			foreach (var hp in hangingProtocols)
			{
				foreach (var presentationGroupPair in hp.LayoutsSequence)
				{
					if (presentationGroupPair.SingleStudyLayout != null)
					{
						foreach (var displaySet in presentationGroupPair.SingleStudyLayout.DisplaySetsSequence)
						{
							if (displaySet.ImageBoxesSequence == null ||
								displaySet.ImageBoxesSequence.Count == 0)
							{
								foreach (var imageBox in displaySet.ImageBoxesSequence)
								{
									displaySet.ImageBoxesSequence.Add(imageBox);
								}
							}
						}
					}

					if (presentationGroupPair.MultiStudyLayout != null)
					{
						foreach (var displaySet in presentationGroupPair.MultiStudyLayout.DisplaySetsSequence)
						{
							if (displaySet.ImageBoxesSequence == null ||
								displaySet.ImageBoxesSequence.Count == 0)
							{
								foreach (var imageBox in displaySet.ImageBoxesSequence)
								{
									displaySet.ImageBoxesSequence.Add(imageBox);
								}
							}
						}
					}
				}
			}
	    }

		/// <summary>
		/// Gives each protocol without image sets a single image set 1, holding one time-based
		/// entry with relative time (0, 0) and an empty label. Display sets built by
		/// CreateDisplaySets point to this set through ImageSetNumber 1.
		/// </summary>
		private void AddImageSetDefinitions(IEnumerable<SeriesStudyPresenter.Models.HangingProtocol> hangingProtocols)
		{
			foreach (var hp in hangingProtocols)
			{
				if (hp.ImageSetsSequence.Count == 0)
				{
					var ism = new Pacs.HangingProtocol.TimeBasedImageSetDefinition
					{
						ImageSetNumber = 1,
						ImageSetLabel = string.Empty,
						SelectorCategory = Common.DicomData.ImageSetSelectorCategory.NA,
						RelativeTime = new ComponentModel.ObjectPair<int, int>(0, 0)
					};

					var imageSetDefinition = new Pacs.HangingProtocol.ImageSetDefinition();
					imageSetDefinition.TimeBasedImageSetsSequence.Add(ism);

					hp.ImageSetsSequence.Add(imageSetDefinition);
				}
			}
		}

		/// <summary>
		/// For display sets with no label but with filters, joins every filter's selector values in
		/// order, separated by a backslash, the DICOM multi-value separator; values "AX" and "T1"
		/// give "AX\T1". Filters without values add nothing, so the label can stay empty.
		/// Multi-study layouts are handled the same way below.
		/// </summary>
		private void CreateDefaultLabelsForFilteredDisplaySets(IEnumerable<SeriesStudyPresenter.Models.HangingProtocol> hangingProtocols)
		{
			foreach (var hp in hangingProtocols)
			{
				foreach (var groupPair in hp.LayoutsSequence)
				{
					if (groupPair.SingleStudyLayout != null)
					{
						foreach (var ds in groupPair.SingleStudyLayout.DisplaySetsSequence)
						{
							if (string.IsNullOrEmpty(ds.Label) && ds.FilterOperationsSequence.Count > 0)
							{
								var sb = new StringBuilder();
								foreach (HangingProtocol.FilterOperation filterOperation in ds.FilterOperationsSequence)
								{
									foreach (string value in filterOperation.SelectorAttribute.AttributeValues)
									{
										if (sb.Length > 0)
										{
											sb.Append(@"\");
										}

										sb.Append(value);
									}
								}

								ds.Label = sb.ToString();
							}
						}
					}

					if (groupPair.MultiStudyLayout != null)
					{
						foreach (var ds in groupPair.MultiStudyLayout.DisplaySetsSequence)
						{
							if (string.IsNullOrEmpty(ds.Label) && ds.FilterOperationsSequence.Count > 0)
							{
								var sb = new StringBuilder();
								foreach (HangingProtocol.FilterOperation filterOperation in ds.FilterOperationsSequence)
								{
									foreach (string value in filterOperation.SelectorAttribute.AttributeValues)
									{
										if (sb.Length > 0)
										{
											sb.Append(@"\");
										}

										sb.Append(value);
									}
								}

								ds.Label = sb.ToString();
							}
						}
					}
				}
			}
		}

		private void CreateComparisonHangingProtocols(IEnumerable<SeriesStudyPresenter.Models.HangingProtocol> hangingProtocols)
		{
			if (App.Instance.Preferences.General.AutoDisplayOld)
			{
				foreach (var hp in hangingProtocols)
				{
					// If there is one ImageSet definition with one time based image set definition defined in it...
					if (hp.ImageSetsSequence.Count == 1 && hp.ImageSetsSequence[0].TimeBasedImageSetsSequence.Count == 1)
					{
						// Add display of prior on the right,
						hp.NumberOfPriorsReferenced = 1;
						var priorTimeBasedImageSetDefinition = CreatePriorTimeBasedImageSet();
						hp.ImageSetsSequence[0].TimeBasedImageSetsSequence.Add(priorTimeBasedImageSetDefinition);

						// Build comparison layout - it must me based on the layout of the current study (SingleStudy or MultiStudy layout).
						foreach (var layout in hp.LayoutsSequence)
						{
							DisplaySetPresentationGroupDefinition comparisonLayout = null;
							if (layout.MultiStudyLayout != null)
							{
								comparisonLayout = layout.MultiStudyLayout;
							}
							else
							{
								comparisonLayout = layout.SingleStudyLayout.SplitDisplayLayout();
							}

							CondensePresentationGroupToHalfSize(comparisonLayout);
							AddComparisonDisplaySetsToPresentationGroup(comparisonLayout);

							layout.SingleStudyLayout = comparisonLayout;
						}
					}
				}
			}
		}

		private Pacs.HangingProtocol.TimeBasedImageSetDefinition CreatePriorTimeBasedImageSet()
		{
			return new Pacs.HangingProtocol.TimeBasedImageSetDefinition()
			{
				ImageSetLabel = Strings.PriorStudy,
				ImageSetNumber = 2,
				SelectorCategory = Common.DicomData.ImageSetSelectorCategory.AbstractPrior,
				AbstractPriorValue = new ComponentModel.ObjectPair<int,int>(1,1),
			};
		}

		private void CondensePresentationGroupToHalfSize(DisplaySetPresentationGroupDefinition layout)
		{
			float factor = 0.5f;

			//Put all ImageBoxes in a list and alter their positions
			var imageBoxes =
				layout.DisplaySetsSequence.SelectMany(o => o.ImageBoxesSequence).ToList();

			foreach(var imageBox in imageBoxes)
			{
				var spatialPosition = imageBox.SpatialPosition;
				spatialPosition.X *= factor;
				spatialPosition.Width *= factor;
				imageBox.SpatialPosition = spatialPosition;
			}
		}

		private void AddComparisonDisplaySetsToPresentationGroup(DisplaySetPresentationGroupDefinition layout)
		{
			float factor = 0.5f;
			uint displaySetNumber = (uint)layout.DisplaySetsSequence.Count + 1;

			//Copy all Display Sets
			foreach (var displaySet in layout.DisplaySetsSequence.ToList())
			{
				var duplicateDisplaySet = displaySet.Clone();
				duplicateDisplaySet.ImageSetNumber = 2; //Prior image set
				duplicateDisplaySet.Number = displaySetNumber++;

				foreach (var imageBox in duplicateDisplaySet.ImageBoxesSequence)
				{
					var spatialPosition = imageBox.SpatialPosition;
					spatialPosition.X += factor;
					imageBox.SpatialPosition = spatialPosition;
				}

				layout.DisplaySetsSequence.Add(duplicateDisplaySet);
			}
		}

		/// <summary>
		/// Converts HpList entries whose first definition has a known modality. Each builds one
		/// layout pair numbered 1, either from the pool displays named by LayoutGuid and
		/// MultiStudyLayoutGuid or, when neither GUID is set, from the entries of Layouts. A
		/// protocol that ends up with neither layout is not returned. Nothing is converted when
		/// DisplaysPool is null.
		/// </summary>
		private IEnumerable<SeriesStudyPresenter.Models.HangingProtocol> ConvertHpList(
			HangingProtocolPreferences legacyPrefs)
		{
			List<SeriesStudyPresenter.Models.HangingProtocol> hangingProtocols = new List<SeriesStudyPresenter.Models.HangingProtocol>();

			Dictionary<Guid, HangingProtocolDisplay> displaysByGuid = null;
			if (legacyPrefs.DisplaysPool != null)
			{
				displaysByGuid = new Dictionary<Guid, HangingProtocolDisplay>();
				foreach (var displayItem in legacyPrefs.DisplaysPool)
				{
					if (!displaysByGuid.ContainsKey(displayItem.Guid))
					{
						displaysByGuid.Add(displayItem.Guid, displayItem);
					}
				}
			}

			if (legacyPrefs.HpList != null && displaysByGuid != null)
			{
				foreach (var hp in legacyPrefs.HpList)
				{
					if (hp.DefinitionSequence.ElementAt(0).Modality != Modality.Unknown)
					{
						var legacyHp = new SeriesStudyPresenter.Models.HangingProtocol
						{
							InstanceUid = new Uid(hp.InstanceUid.AsString),
							Name = hp.Name,
							Description = hp.Description,
							Creator = hp.Creator,
							CreationDateTime = hp.CreationDateTime,
							ExternalDisplayName = hp.ExternalDisplayName,
							NumberOfPriorsReferenced = hp.NumberOfPriorsReferenced
						};

						foreach (var definition in ConvertLegacyDefinitionSequence(hp.DefinitionSequence))
						{
							legacyHp.DefinitionSequence.Add(definition);
						}

						DisplaySetPresentationGroupDefinition singleStudyLayout = null;
						DisplaySetPresentationGroupDefinition multiStudyLayout = null;

						// If this HP has a Layout guid, then we need to get the Display from the list of display guids
						if (hp.LayoutGuid != null || hp.MultiStudyLayoutGuid != null)
						{
							// A GUID absent from the pool makes the dictionary indexer throw
							// KeyNotFoundException.
							if (hp.LayoutGuid != null)
							{
								singleStudyLayout = ConvertLegacyHangingProtocolDisplay(displaysByGuid[hp.LayoutGuid.Value]);
							}

							if (hp.MultiStudyLayoutGuid != null)
							{
								multiStudyLayout = ConvertLegacyHangingProtocolDisplay(displaysByGuid[hp.MultiStudyLayoutGuid.Value]);
							}
						}
						else
						{
							// Move Layouts to LayoutsSequence
							if (hp.Layouts.Count > 0)
							{
								// Each pair overwrites the previous non-null layout. With several
								// pairs, only the last non-null single-study layout and the last
								// non-null multi-study layout are kept, and they can come from
								// different pairs.
								foreach (var pair in hp.Layouts)
								{
									if (pair.SingleStudyLayout != null)
									{
										singleStudyLayout = ConvertLegacyHangingProtocolDisplay(pair.SingleStudyLayout);
									}

									if (pair.MultiStudyLayout != null)
									{
										multiStudyLayout = ConvertLegacyHangingProtocolDisplay(pair.MultiStudyLayout);
									}
								}
							}
						}

						if (singleStudyLayout != null || multiStudyLayout != null)
						{
							var layoutPair = new DisplaySetPresentationGroupPair
							{
								Number = 1,
								SingleStudyLayout = singleStudyLayout,
								MultiStudyLayout = multiStudyLayout
							};

							legacyHp.LayoutsSequence.Add(layoutPair);

							hangingProtocols.Add(legacyHp);
						}

						// Clear legacy Layout GUIDs to prevent duplicate layout sequence generation due to enumeration
						hp.LayoutGuid = null;
						// This writes back into legacyPrefs.HpList before
						// ConvertModalityFavoritesList runs EnumSettings on the same preferences.
						hp.MultiStudyLayoutGuid = null;
					}
				}
			}

			return hangingProtocols;
		}

		/// <summary>
		/// Maps one stored protocol field by field, then its definitions, image sets and layout
		/// pairs, keeping their order and numbers. Gaps such as missing sorting operations or pair
		/// numbers are left for the passes in Convert.
		/// </summary>
		private SeriesStudyPresenter.Models.HangingProtocol ConvertLegacyHangingProtocol(
			HangingProtocolStudyPresenter.HangingProtocol hp)
		{
			SeriesStudyPresenter.Models.HangingProtocol legacyHp = new SeriesStudyPresenter.Models.HangingProtocol
			{
				InstanceUid = new Uid(hp.InstanceUid.AsString),
				Name = hp.Name,
				Description = hp.Description,
				Creator = hp.Creator,
				CreationDateTime = hp.CreationDateTime,
				NumberOfPriorsReferenced = hp.NumberOfPriorsReferenced,
				ExternalDisplayName = hp.ExternalDisplayName,
			};

			foreach(var study in ConvertLegacyDefinitionSequence(hp.DefinitionSequence))
			{
				legacyHp.DefinitionSequence.Add(study);
			}

			foreach(var set in ConvertLegacyImageSetsSequence(hp.ImageSetsSequence))
			{
				legacyHp.ImageSetsSequence.Add(set);
			}

			foreach(var layout in ConvertLegacyLayouts(hp.Layouts))
			{
				legacyHp.LayoutsSequence.Add(layout);
			}

			return legacyHp;
		}

		/// <summary>
		/// Expands each legacy definition into one study type per body-part alias, or into one
		/// modality-only study type when it has no aliases. For example, CT with aliases HEAD and
		/// BRAIN gives two CT definitions, one per description.
		/// </summary>
		private IEnumerable<StudyTypeDefinition> ConvertLegacyDefinitionSequence(
			HangingProtocolDefinitionSequence definitionSequence)
		{
			var result = new List<StudyTypeDefinition>();
			foreach(var definition in definitionSequence)
			{
				if(definition.BodyPartAliases.Count == 0)
				{
					var studyTypeDef = new StudyTypeDefinition
					{
						Modality = definition.Modality.ToString(),
					};

					result.Add(studyTypeDef);
				}
				else
				{
					foreach(var alias in definition.BodyPartAliases)
					{
						var studyTypeDef = new StudyTypeDefinition
						{
							Modality = definition.Modality.ToString(),
							StudyDescription = alias
						};

						result.Add(studyTypeDef);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Copies selectors and time-based image sets into new objects, keeping their order. Enum
		/// values are cast by number, so each legacy enum type and its new counterpart must keep
		/// the same numeric values. The relative time and abstract prior pairs are rebuilt as new
		/// ObjectPair instances.
		/// </summary>
		private IEnumerable<Pacs.HangingProtocol.ImageSetDefinition>
			ConvertLegacyImageSetsSequence(
			IEnumerable<HangingProtocolStudyPresenter.Models.ImageSetDefinition> imageSetsSequence)
		{
			List<Pacs.HangingProtocol.ImageSetDefinition> imageSets =
				new List<Pacs.HangingProtocol.ImageSetDefinition>();

			foreach (var imageSet in imageSetsSequence)
			{
				Pacs.HangingProtocol.ImageSetDefinition newImageSet = 
					new Pacs.HangingProtocol.ImageSetDefinition();

				foreach(var imageSetSelector in imageSet.ImageSetSelectorSequence)
				{
					Pacs.HangingProtocol.ImageSetSelectorDefinition newSelector =
						new Pacs.HangingProtocol.ImageSetSelectorDefinition
						{
							UsageFlag = (Common.DicomData.ImageSetSelectorUsageFlag)imageSetSelector.UsageFlag,
							SelectorAttribute = ConvertLegacySelectorAttribute(imageSetSelector.SelectorAttribute)
						};

					newImageSet.ImageSetSelectorSequence.Add(newSelector);
				}

				foreach(var imageSetDef in imageSet.TimeBasedImageSetsSequence)
				{
					Pacs.HangingProtocol.TimeBasedImageSetDefinition newImageSetDef =
						new Pacs.HangingProtocol.TimeBasedImageSetDefinition
						{
							ImageSetNumber = imageSetDef.ImageSetNumber,
							ImageSetLabel = imageSetDef.ImageSetLabel,
							SelectorCategory = (Common.DicomData.ImageSetSelectorCategory)imageSetDef.SelectorCategory,
							RelativeTime =
								new ComponentModel.ObjectPair<int, int>(
									imageSetDef.RelativeTime.Value1,
									imageSetDef.RelativeTime.Value2),
							RelativeTimeUnits = (Common.DicomData.RelativeTimeUnits)imageSetDef.RelativeTimeUnits,
							AbstractPriorValue =
								new ComponentModel.ObjectPair<int, int>(
									imageSetDef.AbstractPriorValue.Value1,
									imageSetDef.AbstractPriorValue.Value2),
						};

					newImageSet.TimeBasedImageSetsSequence.Add(newImageSetDef);
				}

				imageSets.Add(newImageSet);
			}

			return imageSets;
		}

		/// <summary>
		/// Keeps each pair's Number and converts whichever layouts are present. A pair with neither
		/// layout is still added, empty.
		/// </summary>
		private IEnumerable<DisplaySetPresentationGroupPair> ConvertLegacyLayouts(
			IEnumerable<HangingProtocolLayoutPair> layoutPairs)
		{
			List<DisplaySetPresentationGroupPair> layouts = new List<DisplaySetPresentationGroupPair>();
			foreach(var pair in layoutPairs)
			{
				DisplaySetPresentationGroupPair newPair =
					new DisplaySetPresentationGroupPair{Number = pair.Number};

				if (pair.SingleStudyLayout != null)
				{
					newPair.SingleStudyLayout = ConvertLegacyHangingProtocolDisplay(pair.SingleStudyLayout);
				}

				if (pair.MultiStudyLayout != null)
				{
					newPair.MultiStudyLayout = ConvertLegacyHangingProtocolDisplay(pair.MultiStudyLayout);
				}

				layouts.Add(newPair);
			}

			return layouts;
		}


		/// <summary>
		/// Converts the display sets in order, each through ConvertLegacyDisplaySet, into a new
		/// group that carries the legacy Number.
		/// </summary>
		private DisplaySetPresentationGroupDefinition ConvertLegacyHangingProtocolDisplay(HangingProtocolStudyPresenter.HangingProtocolDisplay hpd)
		{
			var newHpd = new Pacs.HangingProtocol.DisplaySetPresentationGroupDefinition { Number = hpd.Number };

			//In the old code, the getter for DisplaySetDefinitions would return
			//	the sequence if DisplaySetDefinitions count was 0
			IEnumerable<HangingProtocolStudyPresenter.DisplaySet> legacyDS = null;
			if(hpd.DisplaySetDefinitions.Count > 0)
			{
				legacyDS = hpd.DisplaySetDefinitions;
			}
			else
			{
				legacyDS = hpd.DisplaySetsSequence;
			}

			foreach (var ds in legacyDS)
			{
				newHpd.DisplaySetsSequence.Add(
					ConvertLegacyDisplaySet(ds));
			}

			return newHpd;
		}

		/// <summary>
		/// Copies the number, image set, label, image boxes, filters and sorting operations. A
		/// display set without sorting operations later gets the default Instance Number sort in
		/// Convert. One with filters but no label gets a label built from its filter values.
		/// </summary>
		private Pacs.HangingProtocol.DisplaySetDefinition ConvertLegacyDisplaySet(
			HangingProtocolStudyPresenter.DisplaySet ds)
		{
			var newDS = new Pacs.HangingProtocol.DisplaySetDefinition
			{
				Number = ds.Number,
				ImageSetNumber = ds.ImageSetNumber,
				Label = ds.Label,
				AllowNonFilteredContent = ds.AllowNonFilteredContent,
			};

			//In the old code, the getter for ImageBoxDefinitions would return
			//	the sequence if ImageBoxDefinitions count was 0
			IEnumerable<HangingProtocolStudyPresenter.ImageBox> legacyIBDefinitions = null;
			if(ds.ImageBoxDefinitions.Count > 0)
			{
				legacyIBDefinitions = ds.ImageBoxDefinitions;
			}
			else
			{
				legacyIBDefinitions = ds.ImageBoxesSequence;
			}

			foreach (var ib in legacyIBDefinitions)
			{
				newDS.ImageBoxesSequence.Add(
					ConvertLegacyImageBox(ib));
			}

			foreach (var fOp in ds.FilterOperations)
			{
				var newFOp = new Pacs.HangingProtocol.FilterOperation
				{
					FilterByImagePlane = fOp.FilterByImagePlane,
					FilterByAttributePresence = (Common.DicomData.FilterByAttributePresence)fOp.FilterByAttributePresence,
					Operator = fOp.Operator,
					SelectorAttribute = ConvertLegacySelectorAttribute(fOp.SelectorAttribute)
				};

				newDS.FilterOperationsSequence.Add(newFOp);
			}

			foreach(var sOp in ds.SortingOperations)
			{
				var newSOp = new Pacs.HangingProtocol.SortingOperation
				{
					SortByCategory = (Common.DicomData.SortByCategory)sOp.SortByCategory,
					SortDirection = (Common.DicomData.SortingDirection)sOp.SortDirection,
					SelectorAttribute = ConvertLegacySelectorAttribute(sOp.SelectorAttribute)
				};

				newDS.SortingOperationsSequence.Add(newSOp);
			}

			return newDS;
		}

		/// <summary>
		/// Copies the image box properties listed here one to one. The zoom type and reformatting
		/// operation are cast by numeric value, and SpatialPosition keeps the legacy normalized
		/// coordinates.
		/// </summary>
		private Pacs.HangingProtocol.ImageBoxDefinition ConvertLegacyImageBox(
			HangingProtocolStudyPresenter.ImageBox ib)
		{
			var newIB = new Pacs.HangingProtocol.ImageBoxDefinition
			{
				Number = ib.Number,
				SpatialPosition = ib.SpatialPosition,
				LayoutType = ib.LayoutType,
				ZoomType = (Pacs.HangingProtocol.ZoomType)ib.Zoom,
				ZoomLevel = ib.ZoomLevel,
				ShowScale = ib.ShowScale,
				TileDimensions = ib.TileDimensions,
				AutoStartCine = ib.AutoStartCine,
				UseDicomFrameRate = ib.UseDicomFrameRate,
				PreferredPlaybackSequencing = ib.PreferredPlaybackSequencing,
				RecommendedDisplayFrameRate = ib.RecommendedDisplayFrameRate,
				Rendering3DType = ib.Rendering3DType,
				ReformattingOperation = (Pacs.HangingProtocol.ImageBoxReformattingOperation)ib.ReformattingOperation
			};

			return newIB;
		}

		/// <summary>
		/// Copies attribute, VR and value number, then appends each legacy value to AttributeValues
		/// in order. These are the values CreateDefaultLabelsForFilteredDisplaySets joins into
		/// labels.
		/// </summary>
		private Pacs.HangingProtocol.SelectorAttribute ConvertLegacySelectorAttribute(
			HangingProtocolStudyPresenter.SelectorAttribute sa)
		{
			var result = new Pacs.HangingProtocol.SelectorAttribute
			{
				Attribute = sa.Attribute,
				AttributeVR = sa.AttributeVR,
				ValueNumber = sa.ValueNumber,
			};

			foreach (var s in sa.Values)
			{
				result.AttributeValues.Add(s);
			}

			return result;
		}


		#endregion
	}
	#endregion
}
