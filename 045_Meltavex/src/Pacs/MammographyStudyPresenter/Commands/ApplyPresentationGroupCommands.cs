/*
 * Provides next and previous navigation commands for a mammography study presenter. Each command
 * first steps through the enabled presentation groups of the current hanging protocol. When those
 * run out and the settings allow auto-advance, it moves on to the neighbouring enabled hanging
 * protocol instead. The container listens to the presenter and to its current hanging protocol,
 * and tells both commands to re-query CanExecute when the study, the hanging protocol or the
 * selected presentation group changes. The nested commands read the presenter through the
 * container's private field and share its CanApplyHangingProtocol check. Neighbours are found by
 * comparing the Number property, not by position in the sequences.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer.Messages.Mediators;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.MammographyStudyPresenter.Models;
using Meltavex.Pacs.MammographyStudyPresenter.ViewModels;
using Meltavex.Pacs.PacsViewer.Extensions;


namespace Meltavex.Pacs.MammographyStudyPresenter.Commands
{
    /// <summary>
    /// Owns the two navigation commands and keeps their enabled state in step with the presenter's
    /// study, hanging protocol and selected group.
    /// </summary>
    internal class ApplyPresentationGroupCommands : Model
    {
        private MammographyStudyPresenterAdapter _studyPresenter;
        private ICommand _moveNextPresentationGroupCommand;
        private ICommand _movePreviousPresentationGroupCommand;

        /// <summary>
        /// A null presenter is rejected up front because every handler and both commands
        /// dereference it. The current hanging protocol is hooked here because later replacements
        /// are only re-hooked by OnStudyPresenterPropertyChanged.
        /// </summary>
        public ApplyPresentationGroupCommands(MammographyStudyPresenterAdapter studyPresenter)
        {
            if (studyPresenter == null)
            {
                throw new ArgumentNullException("studyPresenter");
            }

            _studyPresenter = studyPresenter;
            _studyPresenter.PropertyChanged += OnStudyPresenterPropertyChanged;
            _studyPresenter.PropertyChanging += OnStudyPresenterPropertyChanging;

            if (_studyPresenter.HangingProtocol != null)
            {
                _studyPresenter.HangingProtocol.PropertyChanged += OnHangingProtocolPropertyChanged;
            }
        }

        /// <summary>
        /// Removes the same handlers the constructor and the change handlers added, so the
        /// presenter and its hanging protocol stop calling into this object, then drops the
        /// presenter reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_studyPresenter.HangingProtocol != null)
                {
                    _studyPresenter.HangingProtocol.PropertyChanged -= OnHangingProtocolPropertyChanged;
                }

                _studyPresenter.PropertyChanged -= OnStudyPresenterPropertyChanged;
                _studyPresenter.PropertyChanging -= OnStudyPresenterPropertyChanging;
                _studyPresenter = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Created lazily and cached, so every caller and RaiseCanExecuteChanged work on the same
        /// command instance.
        /// </summary>
        public ICommand MoveNextPresentationGroup
        {
            get
            {
                if (_moveNextPresentationGroupCommand == null)
                {
                    _moveNextPresentationGroupCommand = new MoveNextPresentationGroupCommand(this);
                }
                return _moveNextPresentationGroupCommand;
            }
        }

        public ICommand MovePreviousPresentationGroup
        {
            get
            {
                if (_movePreviousPresentationGroupCommand == null)
                {
                    _movePreviousPresentationGroupCommand = new MovePreviousPresentationGroupCommand(this);
                }
                return _movePreviousPresentationGroupCommand;
            }
        }

        /// <summary>
        /// Runs while the presenter still holds the outgoing hanging protocol, so the handler is
        /// removed from that old object. OnStudyPresenterPropertyChanged then adds it to the new
        /// one. Without this step the replaced protocol would keep raising selection changes into
        /// this object.
        /// </summary>
        private void OnStudyPresenterPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "HangingProtocol" && _studyPresenter.HangingProtocol != null)
            {
                _studyPresenter.HangingProtocol.PropertyChanged -= OnHangingProtocolPropertyChanged;
            }
        }

        /// <summary>
        /// A new study changes which protocols have content. A new hanging protocol must be hooked
        /// for selection changes and changes which groups exist. Any other property is ignored.
        /// </summary>
        private void OnStudyPresenterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Study":
                    RaiseCanExecuteChanged();
                    break;
                case "HangingProtocol":
                    if (_studyPresenter.HangingProtocol != null)
                    {
                        _studyPresenter.HangingProtocol.PropertyChanged += OnHangingProtocolPropertyChanged;
                    }
                    RaiseCanExecuteChanged();
                    break;
            }
        }

        /// <summary>
        /// Only a change of the selected group moves the point from which the next and previous
        /// groups are counted.
        /// </summary>
        private void OnHangingProtocolPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedPresentationGroup")
            {
                RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Going through the property getters creates the commands if they do not exist yet. The
        /// casts match because the cached fields are only ever set to these nested types.
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            var moveNext = MoveNextPresentationGroup as MoveNextPresentationGroupCommand;
            if (moveNext != null)
            {
                moveNext.RaiseCanExecuteChanged();
            }

            var movePrevious = MovePreviousPresentationGroup as MovePreviousPresentationGroupCommand;
            if (movePrevious != null)
            {
                movePrevious.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Decides whether a candidate protocol has content for the current study. The CAD markers
        /// protocol needs CAD markers in the study, the tomosynthesis protocol needs tomosynthesis
        /// files, and the overview protocol always qualifies. Any other protocol qualifies if it
        /// references no priors or the study has at least one related study. For example,
        /// NumberOfPriorsReferenced 1 with zero related studies returns false.
        /// </summary>
        private bool CanApplyHangingProtocol(Models.HangingProtocol hp)
        {
            var canApply = false;

            if (hp.Name == Strings.MammographyCADMarkersHangingProtocolName)
            {
                canApply = StudyDocumentViewModelExtensions.StudyHasCadMarkers(_studyPresenter.Study);
            }
            else if (hp.Name == Strings.MammographyTomosynthesisHangingProtocolName)
            {
                canApply = StudyDocumentViewModelExtensions.StudyHasMammographyTomosynthesisFiles(_studyPresenter.Study);
            }
            else if (hp.Name == Strings.MammographyOverviewHangingProtocolName)
            {
                canApply = true;
            }
            else if (hp.NumberOfPriorsReferenced == 0 ||
                     _studyPresenter.StudyModel.GetRelatedStudyCount() > 0)
            {
                canApply = true;
            }
            return canApply;
        }

        /// <summary>
        /// Moves forward: to the next enabled presentation group, or past the last one to the next
        /// hanging protocol.
        /// </summary>
        private class MoveNextPresentationGroupCommand : Command
        {
            private ApplyPresentationGroupCommands _container;

            public MoveNextPresentationGroupCommand(ApplyPresentationGroupCommands container)
            {
                _container = container;
            }

            /// <summary>
            /// Public wrapper so the container can make the command raise its CanExecuteChanged.
            /// </summary>
            public void RaiseCanExecuteChanged()
            {
                base.RaiseCanExecuteChanged();
            }

            /// <summary>
            /// Requires both a study and a study model. It also needs either a later enabled group
            /// in the current protocol or, when auto-advance is on, a usable later protocol.
            /// </summary>
            protected override bool OnCanExecute(object state)
            {
                return Equals(_container._studyPresenter.Study, null) == false &&
                       Equals(_container._studyPresenter.StudyModel, null) == false &&
                       (CanMoveToNextPresentationGroup() || (_container._studyPresenter.Settings.AutoAdvanceToNextOrPreviousHangingProtocol &&
                                                             CanMoveToNextHangingProtocol()));
            }

            /// <summary>
            /// Moving within the current protocol is preferred. The else branch is reached only
            /// when no later group exists, and it replaces the presenter's whole hanging protocol.
            /// </summary>
            protected override void OnExecute(object state)
            {
                if (CanMoveToNextPresentationGroup())
                {
                    var pg = GetNextPresentationGroup();
                    // The group is marked selected before the mediator broadcast, so colleagues
                    // receiving it see the new selection.
                    pg.IsSelected = true;
                    InternalViewerMediator.Instance.NotifyColleagues(InternalViewerMessages.HpMammoSetNextPresentation, pg);
                }
                else
                {
                    var hp = GetNextHangingProtocol();
                    _container._studyPresenter.HangingProtocol = hp;
                }
            }

            /// <summary>
            /// Example: with enabled groups 1, 2, 3 and group 2 selected, group 3 qualifies and the
            /// result is true. With group 3 selected nothing qualifies. No selection counts as
            /// Number 0, so any enabled group with a positive Number qualifies.
            /// </summary>
            private bool CanMoveToNextPresentationGroup()
            {
                var canMoveNext = false;
                var hp = _container._studyPresenter.HangingProtocol;

                if (Equals(hp, null) == false)
                {
                    var pgNumber = Equals(hp.SelectedPresentationGroup, null) ? 0 : hp.SelectedPresentationGroup.Number;
                    canMoveNext = hp.PresentationGroupsSequence.Where(o =>
                                                                      o.Enabled &&
                                                                      o.Number > pgNumber).ToArray().Any();
                }
                return canMoveNext;
            }

            /// <summary>
            /// Consulted only when no later group exists in the current protocol. The candidates
            /// are enabled protocols with a higher Number, and no current protocol counts as 0.
            /// With SkipHangingProtocolsWithMissingContent set, at least one candidate must pass
            /// CanApplyHangingProtocol; otherwise any candidate is enough.
            /// </summary>
            private bool CanMoveToNextHangingProtocol()
            {
                var canMoveNext = false;

                if (!CanMoveToNextPresentationGroup())
                {
                    var hpNumber = Equals(_container._studyPresenter.HangingProtocol, null) ? 0 : _container._studyPresenter.HangingProtocol.Number;
                    var filteredHPs = _container._studyPresenter.Settings.HangingProtocolSequence.Where(o =>
                                                                                                 o.Enabled &&
                                                                                                 o.Number > hpNumber).OrderBy(
                                                                                                     o => o.Number);

                    if (_container._studyPresenter.Settings.SkipHangingProtocolsWithMissingContent)
                    {
                        for (int i = 0; i < filteredHPs.Count(); i++)
                        {
                            if (_container.CanApplyHangingProtocol(filteredHPs.ElementAt(i)))
                            {
                                canMoveNext = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        canMoveNext = filteredHPs.Count() > 0;
                    }
                }
                return canMoveNext;
            }

            /// <summary>
            /// Returns the lowest-numbered enabled group above the selected one. First throws when
            /// there is none, so it is only called after CanMoveToNextPresentationGroup returned
            /// true.
            /// </summary>
            private DisplaySetPresentationGroupDefinitionViewModel GetNextPresentationGroup()
            {
                var hp = _container._studyPresenter.HangingProtocol;
                var pgNumber = Equals(hp.SelectedPresentationGroup, null) ? 0 : hp.SelectedPresentationGroup.Number;

                return hp.PresentationGroupsSequence.Where(o =>
                                                            o.Enabled &&
                                                            o.Number > pgNumber).OrderBy(o => o.Number).First();
            }

            /// <summary>
            /// Builds a view model for the next protocol above the current Number. Example: current
            /// protocol 2 and enabled protocols 1, 3, 4 give candidates 3 then 4. With skipping on
            /// and protocol 3 lacking content, protocol 4 is chosen. With skipping off, 3 is taken
            /// unchecked.
            /// </summary>
            private HangingProtocolViewModel GetNextHangingProtocol()
            {
                var hpNumber = Equals(_container._studyPresenter.HangingProtocol, null) ? 0 : _container._studyPresenter.HangingProtocol.Number;
                var filteredHPs = _container._studyPresenter.Settings.HangingProtocolSequence.Where(o =>
                                                                                             o.Enabled &&
                                                                                             o.Number > hpNumber).OrderBy(
                                                                                                 o => o.Number);
                Models.HangingProtocol hp = null;
                if (_container._studyPresenter.Settings.SkipHangingProtocolsWithMissingContent)
                {
                    for (int i = 0; i < filteredHPs.Count(); i++)
                    {
                        var hplist = filteredHPs.ElementAt(i);

                        if (_container.CanApplyHangingProtocol(hplist))
                        {
                            // The clone is used, so the settings entry itself is not the object
                            // handed to the new view model.
                            hp = (Models.HangingProtocol) hplist.Clone();
                            break;
                        }
                    }
                }
                else
                {
                    hp = (Models.HangingProtocol) filteredHPs.ElementAt(0).Clone();
                }

                // A study with no related studies is switched to the alternate presentation group
                // sequence on the chosen protocol.
                if (_container._studyPresenter.StudyModel.RelatedStudies.Count() == 0)
                {
                    hp.UseAlternatePresentationGroupsSequence = true;
                }
                return new HangingProtocolViewModel(hp, _container._studyPresenter);
            }
        }

        /// <summary>
        /// Mirror of the next command that moves backward, comparing Numbers with less-than and
        /// ordering them descending.
        /// </summary>
        private class MovePreviousPresentationGroupCommand : Command
        {
            private ApplyPresentationGroupCommands _container;

            public MovePreviousPresentationGroupCommand(ApplyPresentationGroupCommands container)
            {
                _container = container;
            }

            public void RaiseCanExecuteChanged()
            {
                base.RaiseCanExecuteChanged();
            }

            /// <summary>
            /// Same conditions as the next command, looking for an earlier group or, with
            /// auto-advance, a usable earlier protocol.
            /// </summary>
            protected override bool OnCanExecute(object state)
            {
                return Equals(_container._studyPresenter.Study, null) == false &&
                       Equals(_container._studyPresenter.StudyModel, null) == false &&
                       (CanMoveToPreviousPresentationGroup() || (_container._studyPresenter.Settings.AutoAdvanceToNextOrPreviousHangingProtocol &&
                                                                 CanMoveToPreviousHangingProtocol()));
            }

            protected override void OnExecute(object state)
            {
                if (CanMoveToPreviousPresentationGroup())
                {
                    var pg = GetPreviousPresentationGroup();
                    pg.IsSelected = true;
                    InternalViewerMediator.Instance.NotifyColleagues(InternalViewerMessages.HpMammoSetPreviousPresentation, pg);
                }
                else
                {
                    //Turn to the previous hanging protocol but display its last presentation group.

                    var hp = GetPreviousHangingProtocol();
                    // The highest-numbered enabled group is selected before assignment, so the
                    // earlier protocol opens on its last group. If it has no enabled groups,
                    // nothing is selected.
                    var pgs = hp.PresentationGroupsSequence.Where(o => o.Enabled).OrderByDescending(
                        o => o.Number);

                    if (pgs.Count() > 0)
                    {
                        pgs.ElementAt(0).IsSelected = true;
                    }
                  
                    _container._studyPresenter.HangingProtocol = hp;
                }
            }

            /// <summary>
            /// Example: with enabled groups 1, 2, 3 and group 2 selected, group 1 qualifies. With
            /// group 1 selected nothing does. No selection counts as Number 0, so only a group with
            /// a negative Number would qualify.
            /// </summary>
            private bool CanMoveToPreviousPresentationGroup()
            {
                var canMoveToPrevious =  false;
                var hp = _container._studyPresenter.HangingProtocol;

                if (Equals(hp,null) == false)
                {
                    var pgNumber = Equals(hp.SelectedPresentationGroup, null) ? 0 : hp.SelectedPresentationGroup.Number;
                    canMoveToPrevious = hp.PresentationGroupsSequence.Where(o =>
                                                                    o.Enabled &&
                                                                    o.Number < pgNumber).Count() > 0;
                }
                return canMoveToPrevious;
            }

            /// <summary>
            /// Consulted only when no earlier group exists. The candidates are enabled protocols
            /// with a lower Number, nearest first, and skipping by content works as in the next
            /// command.
            /// </summary>
            private bool CanMoveToPreviousHangingProtocol()
            {
                bool canMoveToPrevious = false;

                if (!CanMoveToPreviousPresentationGroup())
                {
                    var hpNumber = Equals(_container._studyPresenter.HangingProtocol, null) ? 0 : _container._studyPresenter.HangingProtocol.Number;
                    var filteredHPs = _container._studyPresenter.Settings.HangingProtocolSequence.Where(o =>
                                                                                                 o.Enabled &&
                                                                                                 o.Number < hpNumber).OrderByDescending
                        (o => o.Number);


                    if (_container._studyPresenter.Settings.SkipHangingProtocolsWithMissingContent)
                    {
                        for (int i = 0; i < filteredHPs.Count(); i++)
                        {
                            if (_container.CanApplyHangingProtocol(filteredHPs.ElementAt(i)))
                            {
                                canMoveToPrevious = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        canMoveToPrevious = filteredHPs.Count() > 0;

                    }
                }
                return canMoveToPrevious;
            }

            /// <summary>
            /// Returns the highest-numbered enabled group below the selected one. It reads
            /// SelectedPresentationGroup directly, and ElementAt(0) throws on an empty result, so
            /// it is only called after CanMoveToPreviousPresentationGroup returned true.
            /// </summary>
            private DisplaySetPresentationGroupDefinitionViewModel GetPreviousPresentationGroup()
            {
                var hp = _container._studyPresenter.HangingProtocol;
                var pgNumber = hp.SelectedPresentationGroup.Number;

                return hp.PresentationGroupsSequence.Where(o =>
                                                            o.Enabled &&
                                                            o.Number < pgNumber).OrderByDescending(o => o.Number).ElementAt(0);
            }

            /// <summary>
            /// Example: current protocol 3 and enabled protocols 1, 2, 4 give candidates 2 then 1,
            /// nearest first. The first candidate is taken, or the first one with content when
            /// skipping is on. The choice is then cloned and adjusted exactly as in
            /// GetNextHangingProtocol.
            /// </summary>
            private HangingProtocolViewModel GetPreviousHangingProtocol()
            {
                var hpNumber = Equals(_container._studyPresenter.HangingProtocol, null) ? 0 : _container._studyPresenter.HangingProtocol.Number;
                var filteredHPs = _container._studyPresenter.Settings.HangingProtocolSequence.Where(o =>
                                                                                             o.Enabled &&
                                                                                             o.Number < hpNumber).OrderByDescending
                    (o => o.Number);

                Models.HangingProtocol hp = null;

                if (_container._studyPresenter.Settings.SkipHangingProtocolsWithMissingContent)
                {
                    for (int i = 0; i < filteredHPs.Count(); i++)
                    {
                        var hplist = filteredHPs.ElementAt(i);

                        if (_container.CanApplyHangingProtocol(hplist))
                        {
                            hp = (Models.HangingProtocol)hplist.Clone();
                            break;
                        }
                    }
                }
                else
                {
                    hp = (Models.HangingProtocol)filteredHPs.ElementAt(0).Clone();
                }
                
                if (_container._studyPresenter.StudyModel.RelatedStudies.Count() == 0)
                {
                    hp.UseAlternatePresentationGroupsSequence = true;
                }
                return new HangingProtocolViewModel(hp, _container._studyPresenter);
            }
        }
    }
}
