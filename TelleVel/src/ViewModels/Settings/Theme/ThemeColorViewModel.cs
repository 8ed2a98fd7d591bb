/*
 * Holds a named theme color as both a text code and a WPF Color for data binding, raising change
 * notifications so bound views refresh when Color or the text change.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media;

namespace TelleVel.ViewModels.Settings.Theme
{
	public class ThemeColorViewModel : ViewModelBase
	{
		public ThemeColorViewModel()
		{

		}
		public ThemeColorViewModel(string name, string code)
		{
			_name = name;
			_code = code;
			// Parses text such as "#FF0000" or "Red"; text the converter cannot parse makes the
			// constructor throw.
			_color = (Color)ColorConverter.ConvertFromString(_code);

		}
		private Color _color;
		public string Name
		{
			get { return _name; }
			set { _name = value; RaisePropertyChanged(nameof(Name)); }
		}
		private string _name = string.Empty;
		public string Code
		{
			get { return _code; }
			set { _code = value; RaisePropertyChanged(nameof(Code)); }
		}
		private string _code = string.Empty;
		public Color Color
		{
			get { return _color; }
			set
			{
				_color = value;
				// Rewrites the code in #AARRGGBB form, so pure red becomes "#FFFF0000"; Code is
				// announced too because its setter is bypassed.
				_code = _color.ToString();
				RaisePropertyChanged(nameof(Color));
				RaisePropertyChanged(nameof(Code));
			}
		}
	}
}
