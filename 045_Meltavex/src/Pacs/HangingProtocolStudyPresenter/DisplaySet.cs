/*
 * Holds one display set: its numbers, image boxes, filter and sort operations, label and label
 * attributes. It raises PropertyChanged when a scalar value or a list reference changes. Image
 * boxes live in a lazily created observable collection whose handler numbers added boxes from a
 * running counter and attaches them to this set. Clone deep-copies the boxes and operations, and
 * Equals compares the same members Clone copies. Neither of them touches the series selector
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public sealed class DisplaySet : Model, ICloneable
    {
        private uint _number;
        private uint _imagesetNumber;
        private ThreadSafeObservableCollection<ImageBox> _imageBoxes;
        /// <summary>
        /// A new set allows non-filtered content until this is switched off.
        /// </summary>
        private bool _allowNonFilteredContent = true;
        private List<FilterOperation> _filterOperations;
        private List<SortingOperation> _sortingOperations;
        private List<uint> _labelAttributes;
        private string _label = String.Empty;
        /// <summary>
        /// Next number handed to a box added to ImageBoxDefinitions; the handler resets it and
        /// counts up again whenever it renumbers.
        /// </summary>
        private uint _nextImageBoxNumber = 1;
        private ImageBoxesSequence _imageBoxesSequence;

        public DisplaySet()
        {
            // SeriesFilter starts as an empty list, while SeriesFilterMatch and
            // SeriesFilterAttribute keep their type defaults.
            this.SeriesFilter = new List<string>();
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing comes before dropping the reference so that the collection no longer
            // calls back into this set. A later read of ImageBoxDefinitions creates and hooks a
            // fresh collection.
            if (disposing && (_imageBoxes != null))
            {
                _imageBoxes.CollectionChanged -= this.OnImageBoxesCollectionChanged;
                _imageBoxes = null;
            }

            base.Dispose(disposing);
        }

        public uint Number
        {
            get
            {
                return _number;
            }
            set
            {
                // Assigning the current value raises no notification; the same holds for every
                // setter in this class.
                if (value != _number)
                {
                    _number = value;
                    OnPropertyChanged("Number");
                }
            }
        }

        public uint ImageSetNumber
        {
            get
            {
                return _imagesetNumber;
            }
            set
            {
                if (value != _imagesetNumber)
                {
                    _imagesetNumber = value;
                    OnPropertyChanged("ImageSetNumber");
                }
            }
        }

        public ThreadSafeObservableCollection<ImageBox> ImageBoxDefinitions
        {
            get
            {
                // Creating the collection also attaches the numbering handler, so any path that
                // reads this property, including Clone and Equals, ends with a hooked collection.
                if (_imageBoxes == null)
                {
                    _imageBoxes = new ThreadSafeObservableCollection<ImageBox>();
                    _imageBoxes.CollectionChanged += this.OnImageBoxesCollectionChanged;
                }

                return _imageBoxes;
            }
        }

        public bool AllowNonFilteredContent
        {
            get
            {
                return _allowNonFilteredContent;
            }
            set
            {
                if (value != _allowNonFilteredContent)
                {
                    _allowNonFilteredContent = value;
                    OnPropertyChanged("AllowNonFilteredContent");
                }
            }
        }

        public List<FilterOperation> FilterOperations
        {
            get
            {
                if (_filterOperations == null)
                {
                    _filterOperations = new List<FilterOperation>();
                }
                return _filterOperations;
            }
            set
            {
                // Only replacing the list raises a notification; adding to or removing from the
                // returned list raises nothing.
                if (value != _filterOperations)
                {
                    _filterOperations = value;
                    OnPropertyChanged("FilterOperations");
                }
            }
        }

        public List<SortingOperation> SortingOperations
        {
            get
            {
                if (_sortingOperations == null)
                {
                    _sortingOperations = new List<SortingOperation>();
                }
            
                return _sortingOperations;
            }
            set
            {
                if(value != _sortingOperations)
                {
                    _sortingOperations = value;
                    OnPropertyChanged("SortingOperations");
                }
            }
        }

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                // Compared with current-culture rules. Assigning null while the label is empty
                // counts as a change and stores null.
                if (!String.Equals(value, _label, StringComparison.CurrentCulture))
                {
                    _label = value;
                    OnPropertyChanged("Label");
                }
            }
        }

        public List<uint> LabelAttributes
        {
            get
            {
                if (_labelAttributes == null)
                {
                    _labelAttributes = new List<uint>();
                }
                return _labelAttributes;
            }
            set
            {
                if (value != _labelAttributes)
                {
                    _labelAttributes = value;
                    OnPropertyChanged("LabelAttributes");
                }
            }
        }

        #region SeriesSelector
        /// <summary>
        /// These series selector members are not copied by Clone and not compared by Equals.
        /// </summary>
        public Obsolete.FilterMatch SeriesFilterMatch { get; set; }
        public List<String> SeriesFilter { get; set; }
        public uint SeriesFilterAttribute { get; set; }
        #endregion

        public ImageBoxesSequence ImageBoxesSequence 
        {
            get
            {
                if(_imageBoxesSequence == null)
                {
                    // Created with this set as its parent, so boxes later added to it receive this
                    // set through ImageBoxesSequence.OnItemAdded.
                    _imageBoxesSequence = new ImageBoxesSequence(this);
                }

                return _imageBoxesSequence;
            }
            set
            {
                if(value != _imageBoxesSequence)
                {
                    _imageBoxesSequence = value;
                    OnPropertyChanged("ImageBoxesSequence");
                }
            }
        }

        public DisplaySet Clone()
        {
            // Number and ImageSetNumber are copied. The boxes added below are renumbered 1..n in
            // the clone by its own handler and take the clone as their DisplaySet.
            DisplaySet result = new DisplaySet();
            result.Number = Number;
            result.ImageSetNumber = ImageSetNumber;

            // Only one source of boxes is copied. When ImageBoxDefinitions is empty, the boxes
            // come from ImageBoxesSequence instead, still landing in the clone's
            // ImageBoxDefinitions. Reading ImageBoxesSequence here creates it if it was absent.
            if (ImageBoxDefinitions.Count > 0)
            {
                foreach(ImageBox imagBox in ImageBoxDefinitions)
                {
                    result.ImageBoxDefinitions.Add(imagBox.Clone());
                }
            }
            else
            {
                foreach(ImageBox imagBox in ImageBoxesSequence)
                {
                    result.ImageBoxDefinitions.Add(imagBox.Clone());
                }
            }

            result.AllowNonFilteredContent = AllowNonFilteredContent;
            result.Label = Label;

            // Each operation is cloned, so the copy shares no operation objects; label attribute
            // numbers are copied by value.
            foreach (FilterOperation operation in this.FilterOperations)
            {
                result.FilterOperations.Add(operation.Clone());
            }

            foreach (SortingOperation operation in this.SortingOperations)
            {
                result.SortingOperations.Add(operation.Clone());
            }

            foreach (uint attribute in this.LabelAttributes)
            {
                result.LabelAttributes.Add(attribute);
            }
            
            return result;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as DisplaySet);
        }

        public bool Equals(DisplaySet obj)
        {
            // The base comparison comes from Model, and when it already holds, the member checks
            // are skipped.
            bool result = base.Equals(obj);
            
            if (!result && obj != null)
            {
                // Image boxes must match in order through SequenceEqual, which uses
                // ImageBox.Equals.
                result = ((this.Number == obj.Number) && (this.ImageSetNumber == obj.ImageSetNumber) &&
                        (this.AllowNonFilteredContent == obj.AllowNonFilteredContent) &&
                        System.Linq.Enumerable.SequenceEqual(this.ImageBoxDefinitions, obj.ImageBoxDefinitions) &&
                        (String.Equals(this.Label, obj.Label, StringComparison.CurrentCulture)));

                if (result)
                {
                    result = (this.FilterOperations.Count == obj.FilterOperations.Count);
                    if (result)
                    {
                        // Filter and sorting operations are compared position by position with
                        // their != operators, so the same operations in another order are unequal.
                        for(int i = 0; i < this.FilterOperations.Count; ++i)
                        {
                            if(this.FilterOperations[i] != obj.FilterOperations[i])
                            {
                                result = false;
                                break;
                            }
                        }

                        if(result)
                        {
                            result = (this.SortingOperations.Count == obj.SortingOperations.Count);
                            if (result)
                            {
                                for (int i = 0; i < this.SortingOperations.Count; ++i)
                                {
                                    if (this.SortingOperations[i] != obj.SortingOperations[i])
                                    {
                                        result = false;
                                        break;
                                    }
                                }
                            }

                            if(result)
                            {
                                // Label attributes ignore order: the counts must match and each of
                                // obj's values must appear here, so {1, 1, 2} and {1, 2, 2}
                                // compare equal.
                                result = (this.LabelAttributes.Count == obj.LabelAttributes.Count);
                                if (result)
                                {
                                    foreach (uint attribute in obj.LabelAttributes)
                                    {
                                        if (!this.LabelAttributes.Contains(attribute))
                                        {
                                            result = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            return result;
        }

        public static bool operator ==(DisplaySet lhs, DisplaySet rhs)
        {
            bool result = false;
            if ((object)lhs == null)
            {
                result = ((object)rhs == null);
            }
            else
            {
                result = lhs.Equals(rhs);
            }

            return result;
        }

        public static bool operator !=(DisplaySet lhs, DisplaySet rhs)
        {
            bool result = false;
            if ((object)lhs == null)
            {
                result = ((object)rhs != null);
            }
            else
            {
                result = !lhs.Equals(rhs);
            }

            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private void OnImageBoxesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any event that carries NewItems gives each new box the next counter value and this
            // set as its parent, whatever its index. For example, with boxes 1, 2, 3 present, a
            // box inserted at index 0 gets number 4.
            if(e.NewItems != null)
            {
                foreach (var imageBox in e.NewItems)
                {
                    ((ImageBox)imageBox).Number = _nextImageBoxNumber++;
                    ((ImageBox)imageBox).DisplaySet = this;
                }
            }
            else
            {
                // Events without NewItems, such as a removal or a reset, renumber the remaining
                // boxes 1..n in collection order. Removing box 2 of 1, 2, 3 leaves 1, 2, and the
                // next box added gets 3.
                _nextImageBoxNumber = 1;
                foreach (ImageBox imageBox in this.ImageBoxDefinitions)
                {
                    imageBox.Number = _nextImageBoxNumber++;
                }
            }
        }
    }
}
