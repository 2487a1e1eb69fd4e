using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// A node of a tree of values (the vessel centre-line trees are trees of voxels). A node knows
	/// its parent and its children; the tree can be copied, searched and re-rooted. Enumerating a
	/// node gives it and every node below it.
	/// </summary>
	public class TreeNode<T> : IEnumerable<TreeNode<T>>
	{
		public TreeNode(T data)
		{
			Data = data;
			Children = new List<TreeNode<T>>();
		}

		/// <summary>
		/// A node with one child; chains are built from their tail towards their head this way.
		/// </summary>
		public TreeNode(T data, TreeNode<T> child)
			: this(data)
		{
			if (child != null)
				AddChild(child);
		}

		public T Data { get; set; }

		public TreeNode<T> Parent { get; set; }

		public List<TreeNode<T>> Children { get; private set; }

		public bool HasParent
		{
			get { return Parent != null; }
		}

		/// <summary>
		/// The child is not taken out of its old parent's Children, so children can be moved over
		/// while that list is being walked.
		/// </summary>
		public void AddChild(TreeNode<T> child)
		{
			child.Parent = this;
			Children.Add(child);
		}

		/// <summary>
		/// A deep copy of this node and everything below it; the copy has no parent.
		/// </summary>
		public TreeNode<T> Copy()
		{
			var copy = new TreeNode<T>(Data);
			foreach (var child in Children)
				copy.AddChild(child.Copy());
			return copy;
		}

		public TreeNode<T> GetHighestRoot()
		{
			var node = this;
			while (node.Parent != null)
				node = node.Parent;
			return node;
		}

		/// <summary>
		/// This node, its parent, its grandparent and so on up to the root.
		/// </summary>
		public IEnumerable<TreeNode<T>> GetSelfAndAllAncestors()
		{
			for (var node = this; node != null; node = node.Parent)
				yield return node;
		}

		/// <summary>
		/// This node and every node below it.
		/// </summary>
		public IEnumerable<TreeNode<T>> GetAllDescendants()
		{
			var stack = new Stack<TreeNode<T>>();
			stack.Push(this);
			while (stack.Count > 0)
			{
				var node = stack.Pop();
				yield return node;
				foreach (var child in node.Children)
					stack.Push(child);
			}
		}

		public IEnumerable<TreeNode<T>> GetAllDescendants(Func<TreeNode<T>, bool> predicate)
		{
			return GetAllDescendants().Where(predicate);
		}

		/// <summary>
		/// The first node at or below this one holding the value, or null.
		/// </summary>
		public TreeNode<T> FindNode(T data)
		{
			return FindNode(n => EqualityComparer<T>.Default.Equals(n.Data, data));
		}

		public TreeNode<T> FindNode(Func<TreeNode<T>, bool> predicate)
		{
			return GetAllDescendants().FirstOrDefault(predicate);
		}

		/// <summary>
		/// Turns the parent links on the way up around, so this node becomes the root of its tree.
		/// </summary>
		public void MakeNewRoot()
		{
			TreeNode<T> previous = null;
			var node = this;
			while (node != null)
			{
				var parent = node.Parent;
				if (parent != null)
					parent.Children.Remove(node);
				if (previous != null)
					previous.AddChild(node);
				else
					node.Parent = null;
				previous = node;
				node = parent;
			}
		}

		/// <summary>
		/// The nodes from this one to the other through their lowest common ancestor, both ends
		/// included; null when they are not in the same tree.
		/// </summary>
		public List<TreeNode<T>> FindPath(TreeNode<T> other)
		{
			var up = GetSelfAndAllAncestors().ToList();
			var otherUp = other.GetSelfAndAllAncestors().ToList();
			var common = up.FirstOrDefault(otherUp.Contains);
			if (common == null)
				return null;
			var path = up.TakeWhile(n => n != common).ToList();
			path.Add(common);
			path.AddRange(otherUp.TakeWhile(n => n != common).Reverse());
			return path;
		}

		public IEnumerator<TreeNode<T>> GetEnumerator()
		{
			return GetAllDescendants().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Whether this node or a node below it matches.
		/// </summary>
		public bool Contains(Func<TreeNode<T>, bool> predicate)
		{
			return GetAllDescendants().Any(predicate);
		}

		/// <summary>
		/// The parent, the grandparent and so on up to the root, without this node.
		/// </summary>
		public IEnumerable<TreeNode<T>> GetAllAncestors()
		{
			return GetSelfAndAllAncestors().Skip(1);
		}

		/// <summary>
		/// The nodes at or below this one that have no children.
		/// </summary>
		public IEnumerable<TreeNode<T>> FindAllLeaves()
		{
			return GetAllDescendants().Where(n => n.Children.Count == 0);
		}

		/// <summary>
		/// The number of steps from this node down to its deepest leaf.
		/// </summary>
		public int Height()
		{
			var heights = new Dictionary<TreeNode<T>, int>();
			foreach (var node in GetAllDescendants().Reverse())
				heights[node] = node.Children.Count == 0 ? 0 : node.Children.Max(c => heights[c]) + 1;
			return heights[this];
		}

		/// <summary>
		/// The longest path between two nodes at or below this one, where each node adds the length
		/// of the edge to its parent; the path goes from one end up through the node where its two
		/// branches meet and down to the other end.
		/// </summary>
		public IEnumerable<TreeNode<T>> TreeMaxDoublePath(out double maxLength, Func<TreeNode<T>, double> edgeLength)
		{
			// Children come before their parents in the reversed pre-order, so each node finds the
			// deepest branch below each child already measured.
			var depth = new Dictionary<TreeNode<T>, double>();
			var deepestChild = new Dictionary<TreeNode<T>, TreeNode<T>>();
			TreeNode<T> top = this;
			TreeNode<T> first = null;
			TreeNode<T> second = null;
			maxLength = double.NegativeInfinity;
			foreach (var node in GetAllDescendants().Reverse())
			{
				double best = 0, next = 0;
				TreeNode<T> bestChild = null, nextChild = null;
				foreach (var child in node.Children)
				{
					double d = edgeLength(child) + depth[child];
					if (bestChild == null || d > best)
					{
						next = best; nextChild = bestChild;
						best = d; bestChild = child;
					}
					else if (nextChild == null || d > next)
					{
						next = d; nextChild = child;
					}
				}
				depth[node] = best;
				deepestChild[node] = bestChild;
				if (best + next > maxLength)
				{
					maxLength = best + next;
					top = node;
					first = bestChild;
					second = nextChild;
				}
			}

			var path = new List<TreeNode<T>>();
			for (var node = first; node != null; node = deepestChild[node])
				path.Add(node);
			path.Reverse();
			path.Add(top);
			for (var node = second; node != null; node = deepestChild[node])
				path.Add(node);
			return path;
		}
	}
}
