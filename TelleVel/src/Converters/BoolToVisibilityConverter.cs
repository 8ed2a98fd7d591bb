using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TelleVel.Converters
{
	/// <summary>
	/// Converts a bool to Visibility based on the TrueValue
	/// and FalseValue properties.
	/// </summary>
	[ValueConversion(typeof(bool), typeof(Visibility))]
	public class BoolToVisibilityConverter : IValueConverter
	{
		#region Properties

		public BoolToVisibilityConverter()
		{
			TrueValue = Visibility.Visible;
			FalseValue = Visibility.Collapsed;
		}

		/// <summary>
		/// Represents a Visibility value that corresponds to
		/// a true bool value.
		/// </summary>
		public Visibility TrueValue
		{
			get;
			set;
		}

		/// <summary>
		/// Represents a Visibility value that corresponds to
		/// a false bool value.
		/// </summary>
		public Visibility FalseValue
		{
			get;
			set;
		}

		#endregion

		#region IValueConverter Members

		#region ConvertBack

		/// <summary>
		/// Converts a Visibility value to its corresponding bool value.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (object.Equals(value, TrueValue))
			{
				return true;
			}
			else if (object.Equals(value, FalseValue))
			{
				return false;
			}

			return null;
		}

		#endregion // ConvertBack

		#region Convert

		/// <summary>
		/// Converts a bool value to its corresponding Visibility
		/// value.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is bool))
			{
				return null;
			}

			return (bool)value ? TrueValue : FalseValue;
		}

		#endregion // Convert

		#endregion
	}
}
