/*
 * Tree model for the orbital-menu layout: a category owns a list of items, and each item owns its
 * own child items and carries an identifier, an optional color and an orbit position. Both types
 * dispose recursively, then clear and drop their lists. ChildNodes never returns null, because the
 * getter creates an empty list on demand, even after Dispose. The setter copies the given items
 * rather than keeping the caller's list.
 */
namespace Meltavex.Pacs.OrbitalMenu.Models
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.Windows.Media;

    #endregion

    public class OrbitalMenuCategory : IDisposable
    {
        #region Fields

        /// <summary>
        /// Protected, so derived categories can reach the list directly, without the lazy creation
        /// in ChildNodes.
        /// </summary>
        protected List<OrbitalMenuItem> _childNodes;

        #endregion

        #region Public Methods and Operators
        public void Dispose()
        {
            if (this._childNodes != null)
            {
                foreach (OrbitalMenuItem item in this._childNodes)
                {
                    item.Dispose();
                }
                this._childNodes.Clear();
                this._childNodes = null;
            }
        }

        #endregion

        public string CategoryName { get; set; }

        public Color? Color { get; set; }

        public List<OrbitalMenuItem> ChildNodes
        {
            get
            {
                if (this._childNodes == null)
                {
                    this._childNodes = new List<OrbitalMenuItem>();
                }

                return this._childNodes;
            }
            // A null value is ignored and the current children stay; any other value replaces them
            // with a copy of the given items.
            set
            {
                if (value != null)
                {
                    if (this._childNodes == null)
                    {
                        this._childNodes = new List<OrbitalMenuItem>();
                    }
                    else
                    {
                        this._childNodes.Clear();
                    }

                    this._childNodes.AddRange(value);
                }
            }
        }
    }

    public class OrbitalMenuItem : IDisposable
    {
        #region Fields

        private List<OrbitalMenuItem> _childNodes;

        #endregion

        #region Public Methods and Operators
        public void Dispose()
        {
            if (this._childNodes != null)
            {
                foreach (OrbitalMenuItem item in this._childNodes)
                {
                    item.Dispose();
                }
                this._childNodes.Clear();
                this._childNodes = null;
            }
        }

        #endregion

        public string CommandIdentifier { get; set; }

        public Color? Color { get; set; }
        /// <summary>
        /// Unsigned, so an orbit position can't be negative.
        /// </summary>
        public uint OrbitPosition { get; set; }
        public List<OrbitalMenuItem> ChildNodes
        {
            get
            {
                if (this._childNodes != null)
                {
                    return this._childNodes;
                }
                
                this._childNodes = new List<OrbitalMenuItem>();
                return this._childNodes;
            }
            set
            {
                if (value != null)
                {
                    if (this._childNodes == null)
                    {
                        this._childNodes = new List<OrbitalMenuItem>();
                    }
                    else
                    {
                        this._childNodes.Clear();
                    }

                    this._childNodes.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Searches depth-first and removes the first node equal to item, checking the direct
        /// children before descending and stopping at the first removal. Equality is reference
        /// equality, since this type defines no Equals of its own. Returns false when item is not
        /// in the subtree, and this node itself is never removed.
        /// </summary>
        internal bool RemoveDescendent(OrbitalMenuItem item)
        {
            bool rV = false;

            if (this.ChildNodes == null)
            {
                return rV;
            }

            if (this.ChildNodes.Contains(item))
            {
                this.ChildNodes.Remove(item);
                rV = true;
            }
            else
            {
                foreach (OrbitalMenuItem childItem in this.ChildNodes)
                {
                    if (childItem.RemoveDescendent(item))
                    {
                        rV = true;
                        break;
                    }
                }
            }
            return rV;
        }

        /// <summary>
        /// Depth-first, pre-order search of the descendants (not this node) with a current-culture
        /// comparison. Each child is compared, and its whole subtree is searched before its next
        /// sibling, so in A → [B → [C], D], Find("D") on A visits B and C first. The first match
        /// wins, and null means no match.
        /// </summary>
        public OrbitalMenuItem Find(string commandIdentifierToFind)
        {
            if (this.ChildNodes == null)
            {
                return null;
            }

            OrbitalMenuItem rV = null;
            foreach (OrbitalMenuItem childItem in this.ChildNodes)
            {
                if (string.Equals(
                    childItem.CommandIdentifier, commandIdentifierToFind, StringComparison.CurrentCulture))
                {
                    rV = childItem;
                    break;
                }

                rV = childItem.Find(commandIdentifierToFind);
                
                if (rV != null)
                {
                    break;
                }
            }
            
            return rV;
        }
    }
}
