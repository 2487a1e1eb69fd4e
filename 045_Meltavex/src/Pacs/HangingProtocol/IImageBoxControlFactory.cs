/*
 * Creates an image box control for a given Guid identifier.
 */
using System;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IImageBoxControlFactory
    {
        ImageBoxControl Create( Guid uid );
    }
}
