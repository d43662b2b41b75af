using System.Windows;
using System.Windows.Controls;

namespace Gardera.Develop.Windows
{
	/// <summary>
	/// A small dialog with the program's product name, version and company.
	/// </summary>
	public class AboutBox : Window
	{
		public AboutBox()
		{
			AccessAssembly details = AccessAssembly.ApplicationDetails;
			Title = "About " + details.ProductName;
			SizeToContent = SizeToContent.WidthAndHeight;
			ResizeMode = ResizeMode.NoResize;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
			Content = new StackPanel
			{
				Margin = new Thickness(12),
				Children =
				{
					new TextBlock { Text = details.ProductName, FontWeight = FontWeights.Bold },
					new TextBlock { Text = "Version " + details.Version },
					new TextBlock { Text = details.CompanyName },
					// A cancel button closes the dialog that ShowDialog opened.
					new Button { Content = "OK", IsCancel = true, IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Right },
				}
			};
		}
	}
}
