/*
 * Checks a display set definition's filter operations, looking only at filters whose selector
 * attribute is the series description or series number tag. HasValidFilters reports whether at
 * least one such filter exists. IsDocumentAFilterMatch tests a display set document's series
 * description and series number against those filters and reports a match as soon as any one of
 * them accepts the document.
 */
using System;
using System.Linq;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Pacs.SeriesStudyPresenter.Extensions
{
    internal static class DisplaySetViewModelExtensions
    {
        public static bool HasValidFilters(this DisplaySetDefinitionViewModel lhs)
        {
            // Filters on any other attribute are not counted, so a definition whose filters all
            // select other tags returns false.
            return (from o in lhs.Model.FilterOperationsSequence
                    where o.SelectorAttribute.Attribute == (uint)VrDictionary.Tags.SeriesDescription ||
                          o.SelectorAttribute.Attribute == (uint)VrDictionary.Tags.SeriesNumber
                    select o).Count() > 0;
        }

        public static bool IsDocumentAFilterMatch(this DisplaySetDefinitionViewModel lhs, 
                                                  DisplaySetDocumentViewModel    dsdvm)
        {
            bool dataMatch = false;

            // With an empty filter sequence no comparison is made and the result stays false.
            if (lhs.Model.FilterOperationsSequence.Count > 0)
            {
                foreach (FilterOperation filter in from o in lhs.Model.FilterOperationsSequence
                                                   where o.SelectorAttribute.Attribute == (uint)VrDictionary.Tags.SeriesDescription ||
                                                         o.SelectorAttribute.Attribute == (uint)VrDictionary.Tags.SeriesNumber
                                                   select o)
                {
                    // The where clause lets only these two tags reach the switch, so no default
                    // case is needed.
                    switch ((VrDictionary.Tags)filter.SelectorAttribute.Attribute)
                    {
                        case VrDictionary.Tags.SeriesDescription:
                            // The filter's LO values are compared with the document's series
                            // description.
                            if (Meltavex.Pacs.HangingProtocol.FilterOperatorComparer.IsMemberOf(filter.SelectorAttribute.AttributeLOValues(), dsdvm.DocumentData.SeriesDescription))
                            {
                                dataMatch = true;
                            }
                            break;

                        case VrDictionary.Tags.SeriesNumber:
                            // The filter's decoded IS values are compared with the document's
                            // series number.
                            if (Meltavex.Pacs.HangingProtocol.FilterOperatorComparer.IsMemberOf(filter.SelectorAttribute.AttributeISValuesDecoded(), dsdvm.DocumentData.SeriesNumber))
                            {
                                dataMatch = true;
                            }
                            break;
                    }

                    //
                    // If we have a complete match nothing further needs to be done.
                    //

                    if (dataMatch == true)
                    {
                        // Filters are combined as alternatives. For example, if a description
                        // filter fails but a number filter matches, the result is true.
                        break;
                    }
                }
            }

            return dataMatch;
        }

    }
}
