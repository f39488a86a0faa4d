// Build stand-in for the grid library (namespace Telerik.Windows.Controls.GridView), which this
// machine cannot have: only the members that src/RadGridViewSettings.cs uses. A real program
// references the grid library itself instead.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
	/// <summary>
	/// The grid's base. Its visual tree is a header row, with a header cell for each column, above
	/// an items control; it draws no rows and neither sorts, groups nor filters anything, it only
	/// holds the descriptions.
	/// </summary>
	public class GridViewDataControl : Control
	{
		private readonly StackPanel root = new StackPanel();
		private readonly GridViewHeaderRow headerRow = new GridViewHeaderRow();

		public GridViewDataControl()
		{
			Columns = new ColumnCollection( this );
			SortDescriptions = new SortDescriptionCollection();
			GroupDescriptions = new Collection<RadGroupDescription>();
			FilterDescription = new CompositeFilterDescription();
			ItemsControl = new ItemsControl();

			root.Children.Add( headerRow );
			root.Children.Add( ItemsControl );
			AddVisualChild( root );
		}

		public Collection<GridViewColumn> Columns { get; private set; }

		public SortDescriptionCollection SortDescriptions { get; private set; }

		public Collection<RadGroupDescription> GroupDescriptions { get; private set; }

		public FilterDescription FilterDescription { get; private set; }

		public ItemsControl ItemsControl { get; private set; }

		protected override Int32 VisualChildrenCount
		{
			get { return 1; }
		}

		protected override Visual GetVisualChild( Int32 index )
		{
			return root;
		}

		/// <summary>
		/// Adding a column makes the grid its parent and gives it a header cell; clearing the
		/// columns clears their header cells.
		/// </summary>
		private class ColumnCollection : Collection<GridViewColumn>
		{
			private GridViewDataControl grid;

			public ColumnCollection( GridViewDataControl grid )
			{
				this.grid = grid;
			}

			protected override void InsertItem( Int32 index, GridViewColumn column )
			{
				column.Parent = grid;
				grid.headerRow.Children.Insert( index, new GridViewHeaderCell( column ) );
				base.InsertItem( index, column );
			}

			protected override void ClearItems()
			{
				grid.headerRow.Children.Clear();
				base.ClearItems();
			}
		}
	}

	public class GridViewColumn
	{
		public GridViewDataControl Parent { get; internal set; }

		public String UniqueName { get; set; }

		public String HeaderText { get; set; }

		public GridLength Width { get; set; }
	}

	public class GridViewDataColumn : GridViewColumn
	{
		private Binding dataMemberBinding;

		/// <summary>
		/// A column with no binding set binds to the property named by its UniqueName.
		/// </summary>
		public Binding DataMemberBinding
		{
			get
			{
				if( dataMemberBinding == null )
					return new Binding( UniqueName );
				return dataMemberBinding;
			}
			set
			{
				dataMemberBinding = value;
			}
		}
	}

	public class GridViewHeaderRow : StackPanel
	{
		public GridViewHeaderRow()
		{
			Orientation = Orientation.Horizontal;
		}
	}

	/// <summary>
	/// Shows its column's header text, at the column's width when that is in pixels and at the text's
	/// width otherwise, as the column was when it was added.
	/// </summary>
	public class GridViewHeaderCell : Border
	{
		internal GridViewHeaderCell( GridViewColumn column )
		{
			Column = column;
			Child = new TextBlock { Text = column.HeaderText };
			if( column.Width.IsAbsolute )
				Width = column.Width.Value;
		}

		public GridViewColumn Column { get; private set; }
	}
}
