// Stand-in for Devart's Table<T> (Devart.Data.Linq). A query reads the table's rows through the
// context's connection and is answered in memory. With tracking on, each row read once is kept
// as one object; SubmitChanges inserts the new objects (taking back generated keys) and updates
// the tracked ones whose values changed, by primary key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace Devart.Data.Linq
{
	public sealed class Table<TEntity> : IQueryable<TEntity>, ITable where TEntity : class
	{
		private readonly DataContext _context;
		private readonly MetaTable _meta;
		private readonly List<TEntity> _inserts = new List<TEntity>();
		private readonly Dictionary<string, TEntity> _identities = new Dictionary<string, TEntity>();
		private readonly Dictionary<TEntity, object[]> _originals = new Dictionary<TEntity, object[]>();

		internal Table(DataContext context, MetaTable meta)
		{
			_context = context;
			_meta = meta;
		}

		public void InsertOnSubmit(TEntity entity)
		{
			_inserts.Add(entity);
		}

		/// <summary>
		/// Devart's LinqConnect turns a query over a table into SQL that the server runs. In this
		/// stub, every query and every enumeration first selects all mapped columns of every row in
		/// the table, and only then answers the query in memory. So a filter, sort or count never
		/// reaches the database.
		/// </summary>
		private IQueryable<TEntity> Rows()
		{
			var rows = new List<TEntity>();
			using (var command = _context.CreateCommand(string.Format("SELECT {0} FROM {1}",
				string.Join(", ", _meta.Columns.Select(c => c.Name)), _meta.Name)))
			using (var reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					var entity = (TEntity)Activator.CreateInstance(typeof(TEntity));
					for (int i = 0; i < _meta.Columns.Count; i++)
						_meta.Set(entity, _meta.Columns[i], reader.GetValue(i));
					rows.Add(Track(entity));
				}
			}
			return rows.AsQueryable();
		}

		private TEntity Track(TEntity entity)
		{
			if (!_context.ObjectTrackingEnabled)
				return entity;
			TEntity known;
			if (_identities.TryGetValue(_meta.Key(entity), out known))
				return known;
			_identities[_meta.Key(entity)] = entity;
			_originals[entity] = _meta.Values(entity);
			return entity;
		}

		void ITable.SubmitChanges()
		{
			if (!_context.ObjectTrackingEnabled && (_inserts.Count > 0))
				throw new InvalidOperationException("Changes cannot be submitted when object tracking is disabled.");
			foreach (var entity in _inserts.ToList())
			{
				var columns = _meta.Columns.Where(c => !c.IsDbGenerated).ToList();
				var generated = _meta.Columns.Where(c => c.IsDbGenerated).ToList();
				using (var command = _context.CreateCommand(string.Format("INSERT INTO {0} ({1}) VALUES ({2}){3}", _meta.Name,
					string.Join(", ", columns.Select(c => c.Name)), string.Join(", ", columns.Select((c, i) => ":p" + i)),
					generated.Count == 0 ? "" : " RETURNING " + string.Join(", ", generated.Select(c => c.Name)))))
				{
					for (int i = 0; i < columns.Count; i++)
						DataContext.AddParameter(command, "p" + i, columns[i].Member.GetValue(entity, null));
					using (var reader = command.ExecuteReader())
					{
						if (reader.Read())
							for (int i = 0; i < generated.Count; i++)
								_meta.Set(entity, generated[i], reader.GetValue(i));
					}
				}
				_inserts.Remove(entity);
				Track(entity);
			}
			foreach (var pair in _originals.ToList())
			{
				var values = _meta.Values(pair.Key);
				var changed = _meta.Columns.Where((c, i) => !c.IsPrimaryKey && !Equals(values[i], pair.Value[i])).ToList();
				if (changed.Count == 0)
					continue;
				var keys = _meta.Keys.ToList();
				using (var command = _context.CreateCommand(string.Format("UPDATE {0} SET {1} WHERE {2}", _meta.Name,
					string.Join(", ", changed.Select((c, i) => c.Name + " = :p" + i)),
					string.Join(" AND ", keys.Select((c, i) => c.Name + " = :k" + i)))))
				{
					for (int i = 0; i < changed.Count; i++)
						DataContext.AddParameter(command, "p" + i, changed[i].Member.GetValue(pair.Key, null));
					for (int i = 0; i < keys.Count; i++)
						DataContext.AddParameter(command, "k" + i, keys[i].Member.GetValue(pair.Key, null));
					command.ExecuteNonQuery();
				}
				_originals[pair.Key] = values;
			}
		}

		public IEnumerator<TEntity> GetEnumerator()
		{
			return Rows().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public Type ElementType
		{
			get { return typeof(TEntity); }
		}

		public Expression Expression
		{
			get { return Expression.Constant(this); }
		}

		public IQueryProvider Provider
		{
			get { return new TableQueryProvider(this); }
		}

		// Answers a query over the table by running it in memory over the rows just read.
		private sealed class TableQueryProvider : IQueryProvider
		{
			private readonly Table<TEntity> _table;

			public TableQueryProvider(Table<TEntity> table)
			{
				_table = table;
			}

			public IQueryable CreateQuery(Expression expression)
			{
				var rows = _table.Rows();
				return rows.Provider.CreateQuery(new Replacer(_table, rows.Expression).Visit(expression));
			}

			public IQueryable<T> CreateQuery<T>(Expression expression)
			{
				var rows = _table.Rows();
				return rows.Provider.CreateQuery<T>(new Replacer(_table, rows.Expression).Visit(expression));
			}

			public object Execute(Expression expression)
			{
				var rows = _table.Rows();
				return rows.Provider.Execute(new Replacer(_table, rows.Expression).Visit(expression));
			}

			public T Execute<T>(Expression expression)
			{
				var rows = _table.Rows();
				return rows.Provider.Execute<T>(new Replacer(_table, rows.Expression).Visit(expression));
			}
		}

		private sealed class Replacer : ExpressionVisitor
		{
			private readonly object _table;
			private readonly Expression _rows;

			public Replacer(object table, Expression rows)
			{
				_table = table;
				_rows = rows;
			}

			protected override Expression VisitConstant(ConstantExpression node)
			{
				return node.Value == _table ? _rows : node;
			}
		}
	}
}
