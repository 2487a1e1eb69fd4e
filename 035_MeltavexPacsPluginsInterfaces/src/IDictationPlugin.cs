/*
 * Dictation provider plugin with its own setup and teardown, and a dictation call driven by a
 * study parameter dictionary.
 */
using System.Collections;
using System.Collections.Generic;

namespace Meltavex.Pacs.Plugins.Interfaces
{
	public interface IDictationPlugin : IMeltavexPlugin
	{
		string ProviderName { get; }

		void Dictate(IDictionary studyParameters);
		void InitializeDictation();
		void TearDownDictation();
	}
}
