// Build stand-in for the grid library (namespace Telerik.Windows.Controls), which this machine cannot
// have: only the members that src/RadGridViewSettings.cs uses. A real program references the grid
// library itself instead.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
	/// <summary>
	/// The grid shows no items, so it never generates or freezes columns: AutoGenerateColumns and
	/// FrozenColumnCount are only kept.
	/// </summary>
	public class RadGridView : GridViewDataControl
	{
		/// <summary>
		/// The key of the grid's stored layout; it replaces WPF's own read-only PersistId.
		/// </summary>
		public new String PersistId { get; set; }

		public Int32 FrozenColumnCount { get; set; }

		public Boolean AutoGenerateColumns { get; set; }
	}

	public static class ChildrenOfTypeExtensions
	{
		/// <summary>
		/// Yields the descendants of the element in the visual tree that are of type T, depth first.
		/// </summary>
		public static IEnumerable<T> ChildrenOfType<T>( this DependencyObject element ) where T : DependencyObject
		{
			for( Int32 i = 0; i < VisualTreeHelper.GetChildrenCount( element ); i++ )
			{
				DependencyObject child = VisualTreeHelper.GetChild( element, i );
				T match = child as T;
				if( match != null )
					yield return match;

				foreach( T descendant in child.ChildrenOfType<T>() )
					yield return descendant;
			}
		}
	}
}
