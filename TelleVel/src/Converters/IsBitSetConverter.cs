using System;
using System.Globalization;
using System.Windows.Data;
using lanbenia.pnds.view.style;
using lanbenia.techbase.numeric;

namespace TelleVel.Converters
{
		public class IsBitSetConverter : IMultiValueConverter
		{
				public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
				{
						if (values == null || values.Length != 5 || values[0] == null || values[1] == null || values[2] == null || values[3] == null || values[4] == null)
						{
								return GenericResources.ReferenceShadeBrush2;
						}
						var trimChars = new[] { '0', 'x' }; // the enumerated bitfield value does not have the prefix "0x".
						if (int.TryParse(values[0].ToString(), out var dataValue) &&
								int.TryParse(values[1].ToString().TrimStart(trimChars), System.Globalization.NumberStyles.HexNumber, null,  out var bitValue) && // enums bitsize is interpreted wrongly otherwise.
								int.TryParse(values[2].ToString(), out var bitMask) &&
								int.TryParse(values[3].ToString(), out var bitShiftValue) &&
								bool.TryParse(values[4].ToString(), out var dataIsChecked)
								)
						{
								dataValue >>= bitMask;
								if (dataIsChecked)
								{
										if (BinaryConvertor.GetBit((uint)bitValue, bitShiftValue))
										{
												if (BinaryConvertor.GetBit((uint)dataValue, bitShiftValue))
												{
														return GenericResources.ReferenceSuccessBrush;
												}
												return GenericResources.ReferenceShadeBrush2;
										}
										return GenericResources.ReferenceShadeBrush2;
								}
								return GenericResources.ReferenceShadeBrush2;
						}
						return GenericResources.ReferenceShadeBrush2;
				}

				/// <summary>
				/// Modifies the targets to the source values.
				/// </summary>
				/// <param name="value">The value.</param>
				/// <param name="targetTypes">The target types.</param>
				/// <param name="parameter">The parameter.</param>
				/// <param name="culture">The culture.</param>
				/// <returns>The output values.</returns>
				public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
				{
						throw new NotSupportedException();
				}
		}
}
