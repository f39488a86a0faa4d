/*
 * Saves and restores a RadGridView's layout in user-scoped application settings keyed by the
 * grid's PersistId: its columns with widths, sorting, grouping, active field filters and frozen
 * column count. Setting the attached IsEnabled property to true on a grid creates a
 * RadGridViewSettings, hooks the host window's Closing and Initialized events, and loads state at
 * once if the grid is already initialized. LoadState rereads the store and rebuilds columns, sorts
 * and groups right away, but waits for the grid and then its ItemsControl to load before applying
 * filters to the grid's existing field filter descriptions. SaveState reads the same pieces back
 * from the grid and writes the store. The store is created lazily through an overridable factory
 * and is shared by load and save.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Settings
{
	public class RadGridViewSettings
	{
		private RadGridView grid;
		/// <summary>
		/// Created on first access of Settings and reused afterwards.
		/// </summary>
		private RadGridViewApplicationSettings radGridViewApplicationSettings;

		public RadGridViewSettings( RadGridView grid )
		{
			this.grid = grid;
		}

		/// <summary>
		/// Only true matters: false is ignored, and setting true again creates another instance
		/// with its own event handlers.
		/// </summary>
		public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
			"IsEnabled", typeof( Boolean ), typeof( RadGridViewSettings ), new FrameworkPropertyMetadata( OnIsEnabledPropertyChanged ) );

		public static void SetIsEnabled( DependencyObject dependencyObject, Boolean enabled )
		{
			dependencyObject.SetValue( IsEnabledProperty, enabled );
		}

		private static void OnIsEnabledPropertyChanged( DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e )
		{
			RadGridView grid = dependencyObject as RadGridView;

			if( grid != null && (Boolean)e.NewValue )
			{
				RadGridViewSettings gridViewSettings = new RadGridViewSettings( grid );
				gridViewSettings.Attach();

				// Attach hooks nothing when Window.GetWindow finds no window, so in that case the
				// grid is neither reloaded on Initialized nor saved on Closing.
				if( grid.IsInitialized )
					gridViewSettings.LoadState();
			}
		}

		/// <summary>
		/// Reload rereads stored values and drops unsaved in-memory ones. Columns, sorts and groups
		/// are replaced only when their stored list is non-empty, so an empty store leaves the
		/// grid's own setup alone. The frozen count is always applied and defaults to 0.
		/// </summary>
		public virtual void LoadState()
		{
			Settings.Reload();

			if( grid != null )
			{
				// Each call adds this handler, which removes itself when it first runs.
				grid.Loaded += grid_Loaded;
				grid.FrozenColumnCount = Settings.FrozenColumnCount;

				if( Settings.ColumnSettings.Count > 0 )
				{
					// Saved columns replace the grid's own as new data columns, so automatic column
					// generation is switched off to avoid a second set of columns.
					grid.AutoGenerateColumns = false;
					grid.Columns.Clear();

					foreach( ColumnSetting columnSettings in Settings.ColumnSettings )
					{
						GridViewDataColumn column = new GridViewDataColumn();
						column.UniqueName = columnSettings.UniqueName;
						column.DataMemberBinding = new Binding( columnSettings.PropertyName );
						column.HeaderText = columnSettings.HeaderText;
						// Width is null when no header cell was found at save time, so the column
						// keeps its default width.
						if( columnSettings.Width != null )
							column.Width = new GridLength( (double)columnSettings.Width );

						grid.Columns.Add( column );
					}
				}
				
				if( Settings.SortSettings.Count > 0 )
				{
					grid.SortDescriptions.Clear();

					foreach( SortSetting sortSettings in Settings.SortSettings )
					{
						SortDescription sortDescription = new SortDescription();
						sortDescription.PropertyName = sortSettings.PropertyName;
						sortDescription.Direction = sortSettings.SortDirection;

						grid.SortDescriptions.Add( sortDescription );
					}
				}

				if( Settings.GroupSettings.Count > 0 )
				{
					grid.GroupDescriptions.Clear();

					foreach( GroupSetting groupSettings in Settings.GroupSettings )
					{
						RadGroupDescription groupDescription = new RadGroupDescription();
						groupDescription.PropertyName = groupSettings.PropertyName;
						groupDescription.SortDirection = groupSettings.SortDirection;
						groupDescription.DisplayContent = groupSettings.DisplayContent;
						groupDescription.StringComparison = groupSettings.StringComparison;

						grid.GroupDescriptions.Add( groupDescription );
					}
				}
			}
		}

		/// <summary>
		/// Filters need two waits, first the grid's Loaded and then its ItemsControl's Loaded. Each
		/// handler unsubscribes itself so it runs once.
		/// </summary>
		void grid_Loaded( object sender, RoutedEventArgs e )
		{
			grid.Loaded -= grid_Loaded;
			grid.ItemsControl.Loaded += ItemsControl_Loaded;
		}

		void ItemsControl_Loaded( object sender, RoutedEventArgs e )
		{
			grid.ItemsControl.Loaded -= ItemsControl_Loaded;

			if( Settings.FilterSettings.Count > 0 )
			{
				// Filters are applied only when the grid's FilterDescription is composite. A
				// stored filter whose property has no matching field filter description is
				// skipped.
				CompositeFilterDescription filterDescription = grid.FilterDescription as CompositeFilterDescription;
				if( filterDescription != null )
				{
					foreach( FilterSetting filterSettings in Settings.FilterSettings )
					{
						FieldFilterDescription field = filterDescription.FilterDescriptions.OfType<FieldFilterDescription>().Where( fd => fd.FieldName == filterSettings.PropertyName ).FirstOrDefault();
						if( field != null )
						{
							field.Filter1.Operator = filterSettings.Filter1.Operator;
							field.Filter1.Value = filterSettings.Filter1.Value;
							field.Filter2.Operator = filterSettings.Filter2.Operator;
							field.Filter2.Value = filterSettings.Filter2.Value;

							// Saved values are added to the field's existing selections rather
							// than replacing them.
							foreach( FilterDescriptor filterDescriptor in filterSettings.SelectedValues )
								field.SelectedValues.Add( filterDescriptor );
						}
					}
				}
			}
		}

		/// <summary>
		/// Restores the store's defaults. The grid itself is unchanged until state is loaded again.
		/// </summary>
		public virtual void ResetState()
		{
			Settings.Reset();
		}

		/// <summary>
		/// Each section present on the grid is cleared and refilled. Save runs even when grid is
		/// null and then writes whatever is in memory.
		/// </summary>
		public virtual void SaveState()
		{
			if( grid != null )
			{
				if( grid.Columns != null )
				{
					Settings.ColumnSettings.Clear();

					foreach( GridViewColumn c in grid.Columns )
					{
						// Only data columns are saved. LoadState recreates every saved column as a
						// GridViewDataColumn bound to the stored path.
						if( c is GridViewDataColumn )
						{
							GridViewDataColumn column = (GridViewDataColumn)c;

							ColumnSetting columnSettings = new ColumnSetting();
							columnSettings.PropertyName = column.DataMemberBinding.Path.Path;
							columnSettings.UniqueName = column.UniqueName;
							columnSettings.HeaderText = column.HeaderText;

							// The width is the ActualWidth of the rendered header cell with the
							// same UniqueName. For example, a cell drawn 120 wide stores 120, and
							// LoadState restores GridLength(120). If no header row or cell is
							// found, Width stays null.
							GridViewHeaderRow headerRow = ((GridViewDataControl)column.Parent).ChildrenOfType<GridViewHeaderRow>().FirstOrDefault();
							if( headerRow != null )
							{
								GridViewHeaderCell headerCell = headerRow.ChildrenOfType<GridViewHeaderCell>().Where( cell => cell.Column.UniqueName == columnSettings.UniqueName ).FirstOrDefault();
								if( headerCell != null )
									columnSettings.Width = headerCell.ActualWidth;
							}

							Settings.ColumnSettings.Add( columnSettings );
						}
					}
				}

				if( grid.FilterDescription != null )
				{
					Settings.FilterSettings.Clear();

					CompositeFilterDescription filterDescription = grid.FilterDescription as CompositeFilterDescription;

					foreach( FilterDescription description in filterDescription.FilterDescriptions )
					{
						if( description is FieldFilterDescription )
						{
							FieldFilterDescription field = (FieldFilterDescription)description;

							// Inactive filters are not stored.
							if( field.IsActive )
							{
								FilterSetting filterSettings = new FilterSetting();
								filterSettings.Filter1 = field.Filter1;
								filterSettings.Filter2 = field.Filter2;
								// Copying into a new list keeps later changes to the grid's
								// collection out of the saved list.
								filterSettings.SelectedValues = new List<FilterDescriptor>( field.SelectedValues );
								filterSettings.PropertyName = field.FieldName;

								Settings.FilterSettings.Add( filterSettings );
							}
						}
					}
				}

				if( grid.SortDescriptions != null )
				{
					Settings.SortSettings.Clear();

					foreach( SortDescription sortDescription in grid.SortDescriptions )
					{
						SortSetting sortSettings = new SortSetting();
						sortSettings.PropertyName = sortDescription.PropertyName;
						sortSettings.SortDirection = sortDescription.Direction;

						Settings.SortSettings.Add( sortSettings );
					}
				}

				if (grid.GroupDescriptions != null)
				{
					Settings.GroupSettings.Clear();

					foreach (RadGroupDescription groupDescription in grid.GroupDescriptions)
					{
						GroupSetting groupSettings = new GroupSetting();
						groupSettings.PropertyName = groupDescription.PropertyName;
						groupSettings.SortDirection = groupDescription.SortDirection;
						groupSettings.DisplayContent = groupDescription.DisplayContent;
						groupSettings.StringComparison = groupDescription.StringComparison;

						Settings.GroupSettings.Add( groupSettings );
					}
				}

                // Saved last, and applied first in LoadState.
                Settings.FrozenColumnCount = grid.FrozenColumnCount;
            }

			Settings.Save();
		}

		private void Attach()
		{
			if( grid != null )
			{
				Window window = Window.GetWindow( grid );
				if( window != null )
				{
					window.Closing += Closing;
					window.Initialized += Initialized;
				}
			}
		}

		/// <summary>
		/// Window Closing saves and window Initialized loads, pairing the two directions of
		/// persistence.
		/// </summary>
		private void Closing( object sender, CancelEventArgs e )
		{
			SaveState();
		}

		private void Initialized( object sender, EventArgs e )
		{
			LoadState();
		}

		/// <summary>
		/// Called once, from the Settings getter on first use.
		/// </summary>
		protected virtual RadGridViewApplicationSettings CreateRadGridViewApplicationSettingsInstance()
		{
			return new RadGridViewApplicationSettings( this );
		}

		protected RadGridViewApplicationSettings Settings
		{
			get
			{
				if( radGridViewApplicationSettings == null )
					radGridViewApplicationSettings = CreateRadGridViewApplicationSettingsInstance();
				return radGridViewApplicationSettings;
			}
		}

		protected class RadGridViewApplicationSettings : ApplicationSettingsBase
		{
			private RadGridViewSettings settings;

			/// <summary>
			/// The grid's PersistId is the settings key, so grids with different ids keep separate
			/// values and grids that share an id share them.
			/// </summary>
			public RadGridViewApplicationSettings( RadGridViewSettings settings ) : base( settings.grid.PersistId.ToString() )
			{
				this.settings = settings;
			}

            [UserScopedSetting]
            public Int32 FrozenColumnCount
            {
                get
                {
                    // A missing value is stored as 0 before the cast, so the cast never meets
                    // null.
                    if( this[ "FrozenColumnCount" ] == null )
                        this[ "FrozenColumnCount" ] = 0;
                    return (Int32)this[ "FrozenColumnCount" ];
                }
                set
                {
                    this[ "FrozenColumnCount" ] = value;
                }
            }

			/// <summary>
			/// Each list getter stores and returns an empty list when none is stored, which lets
			/// LoadState and SaveState call Count, Clear and Add without null checks. There is no
			/// setter, so lists change in place.
			/// </summary>
			[UserScopedSetting]
			public List<ColumnSetting> ColumnSettings
			{
				get
				{
					if (this["ColumnSettings"] == null)
						this["ColumnSettings"] = new List<ColumnSetting>();
					return (List<ColumnSetting>)this["ColumnSettings"];
				}
			}

			[UserScopedSetting]
			public List<SortSetting> SortSettings
			{
				get
				{
					if (this["SortSettings"] == null)
						this["SortSettings"] = new List<SortSetting>();
					return (List<SortSetting>)this["SortSettings"];
				}
			}

			[UserScopedSetting]
			public List<GroupSetting> GroupSettings
			{
				get
				{
					if (this["GroupSettings"] == null)
						this["GroupSettings"] = new List<GroupSetting>();
					return (List<GroupSetting>)this["GroupSettings"];
				}
			}

			[UserScopedSetting]
			public List<FilterSetting> FilterSettings
			{
				get
				{
					if (this["FilterSettings"] == null)
						this["FilterSettings"] = new List<FilterSetting>();
					return (List<FilterSetting>)this["FilterSettings"];
				}
			}
		}
	}

	/// <summary>
	/// The records below carry only plain values and the framework's descriptor objects, which the
	/// settings store holds between sessions.
	/// </summary>
	public class PropertySetting
	{
		public String PropertyName { get; set; }
	}

	public class SortSetting : PropertySetting
	{
		public ListSortDirection SortDirection { get; set; }
	}

	/// <summary>
	/// Adds the group header content and string comparison to the property and direction.
	/// </summary>
	public class GroupSetting : SortSetting
	{
		public Object DisplayContent { get; set; }
		public StringComparison StringComparison { get; set; }

	}

	public class FilterSetting : PropertySetting
	{
		public List<FilterDescriptor> SelectedValues { get; set; }
		public FilterDescriptor Filter1 { get; set; }
		public FilterDescriptor Filter2 { get; set; }
	}

	public class ColumnSetting : PropertySetting
	{
		public String UniqueName { get; set; }
		public String HeaderText { get; set; }
		/// <summary>
		/// Null means no width was measured when saving.
		/// </summary>
		public Double? Width { get; set; }
	}
}
