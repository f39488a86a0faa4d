// Build stand-in for the grid library (namespace Telerik.Windows.Data), which this machine cannot
// have: only the members that src/RadGridViewSettings.cs uses. A real program references the grid
// library itself instead.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Telerik.Windows.Data
{
	public abstract class FilterDescription
	{
	}

	public class CompositeFilterDescription : FilterDescription
	{
		public CompositeFilterDescription()
		{
			FilterDescriptions = new Collection<FilterDescription>();
		}

		public Collection<FilterDescription> FilterDescriptions { get; private set; }
	}

	/// <summary>
	/// The filter of one field: two conditions and a set of selected values.
	/// </summary>
	public class FieldFilterDescription : FilterDescription
	{
		public FieldFilterDescription()
		{
			Filter1 = new FilterDescriptor();
			Filter2 = new FilterDescriptor();
			SelectedValues = new Collection<FilterDescriptor>();
		}

		public String FieldName { get; set; }

		public FilterDescriptor Filter1 { get; private set; }

		public FilterDescriptor Filter2 { get; private set; }

		public Collection<FilterDescriptor> SelectedValues { get; private set; }

		/// <summary>
		/// True while either condition has a value or any value is selected.
		/// </summary>
		public Boolean IsActive
		{
			get { return Filter1.Value != null || Filter2.Value != null || SelectedValues.Count > 0; }
		}
	}

	/// <summary>
	/// One condition; it has a parameterless constructor and public setters because it is stored in
	/// user settings.
	/// </summary>
	public class FilterDescriptor
	{
		public FilterOperator Operator { get; set; }

		public Object Value { get; set; }
	}

	public enum FilterOperator
	{
		EqualTo,
		NotEqualTo,
		LessThan,
		GreaterThan,
		Contains
	}

	public class RadGroupDescription
	{
		public String PropertyName { get; set; }

		public ListSortDirection SortDirection { get; set; }

		public Object DisplayContent { get; set; }

		public StringComparison StringComparison { get; set; }
	}
}
