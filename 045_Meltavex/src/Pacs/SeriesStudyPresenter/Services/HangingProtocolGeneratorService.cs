using System;
using System.Drawing;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.SeriesStudyPresenter.Extensions;
using Meltavex.Pacs.SeriesStudyPresenter.Models;

namespace Meltavex.Pacs.SeriesStudyPresenter.Services
{
    using HangingProtocol = Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol;

    /// <summary>
    ///   Represents a service that generates hanging protocol for specific
    ///   modalities.
    /// </summary>
    internal sealed class HangingProtocolGeneratorService : Model, IHangingProtocolGeneratorService
    {
        /// <summary>
        ///   Generates a hanging protocol based on the specified modality.
        /// </summary>
        /// <param name="modality">The modality of the image set.</param>
        /// <returns>
        ///   A <see cref="HangingProtocolDefinition"/> instance 
        ///   containing a generated hanging protocol definition.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///   <para><paramref name="modality"/>is <see langword="null"/>.</para>
        /// </exception>
        public HangingProtocolDefinition Generate(string modality)
        {
            // A null modality throws here, while GeneratePresentationGroup treats null as empty.
            if (modality == null)
            {
                throw new ArgumentNullException("modality");
            }

            // Upper-casing keeps the stored modality and the case labels in step, so "mr" and "MR"
            // give the same protocol.
            var hp = GenerateHangingProtocol(modality.ToUpper()); //ensure the modality is upper (MR, not mr)
            // The name is generated after the structure is built, so it reflects the modality and
            // layout.
            hp.GenerateName();
            return hp;
        }

        /// <summary>
        ///   Generates a display set presentation group based on the specified
        ///   modality.
        /// </summary>
        /// <param name="modality">The modality of the image set.</param>
        /// <returns>
        ///   A <see cref="DisplaySetPresentationGroupDefinition"/> instance 
        ///   containing a generated display set presentation group definition.
        /// </returns>
        public DisplaySetPresentationGroupDefinition GeneratePresentationGroup(string modality)
        {
            // Null is treated as an empty modality and gets the default tiled layout.
            if (modality == null)
            {
                modality = String.Empty;
            }

            DisplaySetPresentationGroupDefinition presentationGroup = null;
            // Every modality except ECG and DOC, including empty and unknown values, gets the
            // tiled layout; the listed cases only name the known modalities.
            switch (modality.ToUpper())
            {
                case "":
                    presentationGroup = GenerateDisplaySetPresentationGroupForUndefinedModality();
                    break;

                case "CR":
                    presentationGroup = GenerateDisplaySetPresentationGroupForUndefinedModality();
                    break;

                case "CT":
                    presentationGroup = GenerateDisplaySetPresentationGroupForUndefinedModality();
                    break;

                case "MG":
                    presentationGroup = GenerateDisplaySetPresentationGroupForUndefinedModality();
                    break;

                case "MR":
                    presentationGroup = GenerateDisplaySetPresentationGroupForUndefinedModality();
                    break;

                case "US":
                    presentationGroup = GenerateDisplaySetPresentationGroupForUndefinedModality();
                    break;

                case "ECG":
                    presentationGroup = GenerateDisplaySetPresentationGroupForECGModality();
                    break;

                case "DOC":
                    presentationGroup = GenerateDisplaySetPresentationGroupForGraphic();
                    break;

                default:
                    presentationGroup = GenerateDisplaySetPresentationGroupForUndefinedModality();
                    break;
            }

            return presentationGroup;
        }

        /// <summary>
        ///   Adds alternate presentation groups to a hanging protocol,
        ///   modifying the supplied hanging protocol.
        /// </summary>
        /// <param name="hp">
        ///   The hanging protocol to modify.
        /// </param>
        /// <remarks>
        ///   This implementation is a no-op.
        /// </remarks>
        public void AddAlternatePresentationGroupsToHangingProtocol(HangingProtocolDefinition hp)
        {
        }

        /// <summary>
        ///   Generates a new hanging protocol.
        /// </summary>
        /// <param name="modality">
        ///   The modality of the new hanging protocol.
        /// </param>
        /// <returns>
        ///   A generated hanging protocol.
        /// </returns>
        private HangingProtocol GenerateHangingProtocol(string modality)
        {
            // The protocol holds one study definition with the given modality, one image set
            // numbered 1 and one layout pair numbered 1. Only the single-study layout is filled,
            // and the multi-study layout stays null.
            var hp = new HangingProtocol()
                     {
                         DefinitionSequence =
                         {
                             new StudyTypeDefinition()
                             {
                                 Modality = modality
                             }
                         }
                     };

            var imageSetDef = new ImageSetDefinition();

            imageSetDef.TimeBasedImageSetsSequence.Add(
                new TimeBasedImageSetDefinition()
                {
                    ImageSetNumber = 1,
                    ImageSetLabel = String.Empty,
                    SelectorCategory = ImageSetSelectorCategory.NA,
                    RelativeTime = new ObjectPair<int, int>(0, 0)
                });

            hp.ImageSetsSequence.Add(imageSetDef);

            // The pair's number is assigned to its layout when the layout is set, so the group
            // ends up numbered 1.
            var displaySetPresentationGroupPair = new DisplaySetPresentationGroupPair()
            {
                Number = 1,
                SingleStudyLayout = GeneratePresentationGroup(modality)
            };

            hp.LayoutsSequence.Add(displaySetPresentationGroupPair);

            return hp;
        }

        /// <summary>
        ///   Generates a display set presentation group for an undefined
        ///   modality.
        /// </summary>
        /// <returns>A generated display set.</returns>
        private DisplaySetPresentationGroupDefinition GenerateDisplaySetPresentationGroupForUndefinedModality()
        {
            // The spatial position uses normalized coordinates, so the rectangle 0, 0, 1, 1 fills
            // the whole display. Every generated display set refers to image set 1, the only set
            // the generated protocol defines.
            var imageBox = new ImageBoxDefinition()
                           {
                               LayoutType = ImageBoxLayoutType.Tiled,
                               SpatialPosition = new RectangleF(0, 0, 1, 1)
                           };

            var displaySet = new DisplaySetDefinition()
                             {
                                 ImageSetNumber = 1
                             };

            displaySet.ImageBoxesSequence.Add(imageBox);

            return new DisplaySetPresentationGroupDefinition
                   {
                       DisplaySetsSequence =
                       {
                           displaySet
                       }
                   };
        }

        /// <summary>
        ///   Generates a display set presentation group for an ECG modality.
        /// </summary>
        /// <returns>A generated display set.</returns>
        private DisplaySetPresentationGroupDefinition GenerateDisplaySetPresentationGroupForECGModality()
        {
            // A single image box with ECG reformatting shows the waveform across the whole
            // display.
            var imageBox = new ImageBoxDefinition()
                           {
                               LayoutType = ImageBoxLayoutType.Single,
                               SpatialPosition = new RectangleF(0, 0, 1, 1),
                               ReformattingOperation = ImageBoxReformattingOperation.ECG
                           };

            var displaySet = new DisplaySetDefinition()
                             {
                                 ImageSetNumber = 1
                             };

            displaySet.ImageBoxesSequence.Add(imageBox);

            return new DisplaySetPresentationGroupDefinition
                   {
                       DisplaySetsSequence =
                       {
                           displaySet
                       }
                   };
        }

        /// <summary>
        ///   Generates a display set presentation group for a graphic
        ///   document.
        /// </summary>
        /// <returns>A generated display set.</returns>
        private DisplaySetPresentationGroupDefinition GenerateDisplaySetPresentationGroupForGraphic()
        {
            // A single image box with graphic reformatting renders a document across the whole
            // display.
            var imageBox = new ImageBoxDefinition()
                           {
                               LayoutType = ImageBoxLayoutType.Single,
                               SpatialPosition = new RectangleF(0, 0, 1, 1),
                               ReformattingOperation = ImageBoxReformattingOperation.Doc
                           };

            var displaySet = new DisplaySetDefinition()
                             {
                                 ImageSetNumber = 1
                             };

            displaySet.ImageBoxesSequence.Add(imageBox);

            return new DisplaySetPresentationGroupDefinition
                   {
                       DisplaySetsSequence =
                       {
                           displaySet
                       }
                   };
        }
    }
}
