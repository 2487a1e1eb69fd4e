/*
 * Bundles one cached study with its series for [Serializable] transfer.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Services
{
    using DTOs;

    [Serializable]
    public class FullStudyCacheInfo
    {
        public ExchangeCacheStudyInfo StudyInfo { get; set; }
        /// <summary>
        /// Serialization depends on the concrete collection assigned here.
        /// </summary>
        public IEnumerable<FullSeriesStudyCacheInfo> Series { get; set; }
    }
}
