/*
 * Applies a chosen hanging protocol to the mammography study presenter. On execution it clones the
 * protocol model held by the wrapped view model and adjusts that clone. It then gives the adapter
 * a new view model built around the clone.
 */
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.PacsViewer.Extensions;
using System;
using Meltavex.Pacs.MammographyStudyPresenter.Models;
using Meltavex.Pacs.MammographyStudyPresenter.ViewModels;

namespace Meltavex.Pacs.MammographyStudyPresenter.Commands
{
    internal class ApplyHangingProtocolCommand : Command
    {
        private HangingProtocolViewModel _hp = null;
        private MammographyStudyPresenterAdapter _spAdapter = null;

        public ApplyHangingProtocolCommand(MammographyStudyPresenterAdapter spAdapter, HangingProtocolViewModel hp)
        {
            if (null == hp)
                throw new ArgumentNullException("hpManager");
            this._hp = hp;
            if (spAdapter == null) throw new ArgumentNullException("spAdapter");
            this._spAdapter = spAdapter;
        }

        public HangingProtocolViewModel HangingProtocol { get { return this._hp; } }

        /// <summary>
        /// Always reports executable, so the command is never disabled by its own state.
        /// </summary>
        protected override bool OnCanExecute(object state)
        {
            return true;
        }

        protected override void OnExecute(object state)
        {
            // The adapter receives the object returned by Clone(), cast to the model type, and the
            // wrapped view model's Model is never touched here.
            Models.HangingProtocol hangingProtocol = this._hp.Model.Clone() as Models.HangingProtocol;

            // With zero related studies the flag is set to true. With one or more, the flag keeps
            // whatever value the clone carried.
            if (_spAdapter.StudyModel.GetRelatedStudyCount() == 0)
            {
                hangingProtocol.UseAlternatePresentationGroupsSequence = true;
            }
            this._spAdapter.HangingProtocol = new HangingProtocolViewModel(hangingProtocol, _spAdapter);
        }
    }
}
