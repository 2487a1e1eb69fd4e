using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
    /// <summary>
    /// A derived class from <see cref="ListViewItem"/> which supports binding to a
    /// <see cref="Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol"/>.
    /// </summary>
    internal class HangingProtocolListViewItem : ListViewItem
    {
        /// <summary>
        /// The model entity that is being edited
        /// </summary>
        private Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol _dataContext;

        /// <summary>
        /// The list view subitem which holds the study descriptions
        /// </summary>
        private ListViewItem.ListViewSubItem _subItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="HangingProtocolListViewItem"/>
        /// </summary>
        public HangingProtocolListViewItem()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the model <see cref="Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol"/>
        /// associated with this list view item.
        /// </summary>
        public Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol DataContext
        {
            get { return _dataContext; }
            set
            {
                // Reassigning the same instance does nothing, so the sub-item is not added a
                // second time and the text is not rebuilt.
                if(value != _dataContext)
                {
                    if(_dataContext != null)
                    {
                        // Tear down the old context first; otherwise its study-description
                        // sub-item would stay next to the new one.
                        this.DeinitializeDataContext(_dataContext);
                    }

                    // Assigning null only clears the item: Text goes empty and every sub-item is
                    // removed.
                    if ((_dataContext = value) != null)
                    {
                        this.InitializeDataContext(_dataContext);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the hanging protocol is newly created <c>true</c>,
        /// or whether it was loaded from an editable set of protocols <c>false</c>.
        /// </summary>
        public bool IsNew
        {
            get;
            internal set;
        }

        /// <summary>
        /// Displays the text
        /// </summary>
        /// <returns>The text of this instance.</returns>
        public override string ToString()
        {
            string result = Text;

            // Sub-item 1 is the study-description column added in InitializeDataContext. When
            // there are no descriptions, only the modalities are shown, for example "CT, MR"
            // instead of "CT, MR - ".
            if (SubItems.Count > 1 && !string.IsNullOrWhiteSpace(SubItems[1].Text))
            {
                result = string.Format("{0} - {1}", Text, SubItems[1].Text);
            }
            return result;
        }

        /// <summary>
        /// Updates the list item text based on the definition sequence 
        /// contained in the underlying data model
        /// </summary>
        public void UpdateText()
        {
            // This requires a data context to be assigned. Before that, or after it is cleared,
            // _dataContext is null.
            UpdateText(_dataContext.DefinitionSequence);
        }

        /// <summary>
        /// Updates the list item text based on the given definition sequence
        /// </summary>
        /// <param name="definitionSequence">The <see cref="DefinitionSequence"/></param>
        public void UpdateText(Meltavex.Pacs.HangingProtocol.DefinitionSequence definitionSequence)
        {
            // Blank modalities are dropped and duplicates are removed, keeping the order of first
            // appearance. For example, definitions with CT, MR, CT and an empty modality give the
            // text "CT, MR".
            IEnumerable<string> distinctModalities = definitionSequence.Select((Meltavex.Pacs.HangingProtocol.StudyTypeDefinition o) =>
                {
                    return o.Modality;
                }).Where(o => 
                    {
                        return !string.IsNullOrWhiteSpace(o);
                    }).Distinct();

            // An empty or all-blank sequence leaves Text as an empty string.
            Text = string.Join(", ", distinctModalities);

            IEnumerable<string> distinctStudyDescriptions = definitionSequence.Select((Meltavex.Pacs.HangingProtocol.StudyTypeDefinition o) =>
                {
                    return o.StudyDescription;
                }).Where(o =>
                    {
                        return !string.IsNullOrWhiteSpace(o);
                    }).Distinct();

            // _subItem exists only after InitializeDataContext has run. Calling this overload
            // before a context is set fails here, after Text has already been changed.
            _subItem.Text = string.Join(", ", distinctStudyDescriptions);
        }

        /// <summary>
        /// Initializes the data context for this list view item
        /// </summary>
        /// <param name="dataContext">The <see cref="Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol"/></param>
        private void InitializeDataContext(Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol dataContext)
        {
            // A fresh sub-item is created for each context, because DeinitializeDataContext clears
            // SubItems. It is appended after the item's own first sub-item, which makes it index 1
            // as ToString expects.
            _subItem = new ListViewItem.ListViewSubItem();
            this.SubItems.Add(_subItem);

            UpdateText(dataContext.DefinitionSequence);
        }

        /// <summary>
        /// Deinitializes the data context for this list view item
        /// </summary>
        /// <param name="dataContext">The <see cref="Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol"/></param>
        private void DeinitializeDataContext(Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol dataContext)
        {
            Text = string.Empty;
            // This also removes the sub-item that backs Text. InitializeDataContext therefore has
            // to create a new _subItem and cannot reuse the old one.
            SubItems.Clear();
        }
    }
}
