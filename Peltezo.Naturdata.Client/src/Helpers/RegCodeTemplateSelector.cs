/*
 * Picks the WPF data template for a RegCodeControlViewModel by its IsMulti flag, SingleTemplate
 * when false and MultiTemplate when true; any other item falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

using Peltezo.Naturdata.Client.ViewModels;

namespace Peltezo.Naturdata.Client.Helpers
{
	public class RegCodeTemplateSelector : DataTemplateSelector
	{
		public DataTemplate MultiTemplate
		{
			get; set;
		}

		public DataTemplate SingleTemplate
		{
			get; set;
		}

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var regCode = item as RegCodeControlViewModel;
			if (regCode != null)
			{
				if (!regCode.IsMulti)
				{
					return SingleTemplate;
				}

				return MultiTemplate;
			}

			return base.SelectTemplate(item, container);
		}
	}
}
