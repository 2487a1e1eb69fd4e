/*
 * Two match modes: ExactMatch, the zero default, or Contains.
 */
using System;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete
{
    public enum FilterMatch
    {
        ExactMatch,
        Contains,
    }
}
