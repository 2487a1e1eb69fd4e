/*
 * A named list of strings that adds no members or behaviour of its own.
 */
using System.Collections.Generic;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public sealed class BodyPartAliases : List<string>
    {
    }
}
