// Stand-in for the PACS server's list of the features it supports (SupportedFeatures), which the
// viewer asks before it uses one: the teaching files' work in progress, which the stand-in's
// teaching file service keeps, and the server-side anonymizer (007's AnonymizerService, published by
// the stand-in). Listed, they replace the viewer's guess from the server's version.
using System;
using Meltavex.Configuration;
using Meltavex.PACS.Services;

namespace Meltavex.Stubs.PacsServer
{
    public class SupportedFeatureService : MarshalByRefObject, ISupportedFeature
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public string[] GetAllFeatures()
        {
            return new[] { FeatureListEnum.InprogressTeachingFiles.ToString(), FeatureListEnum.AnonymizationServices.ToString() };
        }
    }
}
