/*
 * Describes a node in a parent/child tree, with removal and root and leaf tests.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing.Interfaces
{
	public interface ITreeNode
	{
		IList<ITreeNode> Children { get; }
		ITreeNode Parent { get; set; }
		void Remove();
		bool IsRoot { get; }
		bool IsLeaf { get; }
	}
}
