/*
 * Classifies a PLC constant string as integral or fractional and parses its value. Underscores are
 * stripped first, then the text is tried as decimal, 16# hex and 2# binary, in that order. A
 * failed parse leaves IsValid false with a zero value, and the chosen domain decides which value
 * property may be read.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;

namespace Lanvonor.Instructions.Utility
{
	/// <summary>
	/// This class is used to abstract the wrinkles in that real PLC's can
	/// have constants as floats or integrals. And that a constant without 
	/// a decimal point can never mean a fractional value.
	/// 
	/// </summary>
	class Constant
	{
		#region Regular Expression Checkers
		private static Regex _decimal = new Regex(@"^[-+]?[0-9]*\.?[0-9]*([eE][-+]?[0-9]+)?$",
																					 RegexOptions.IgnoreCase);
		private static Regex _hex = new Regex(@"^16#[0-9a-f]+$",
																	 RegexOptions.IgnoreCase);

		private static Regex _bin = new Regex(@"^2#[01]+$",
															RegexOptions.IgnoreCase);

		#endregion

		#region Enum Definitions
		public enum DomainEnum
		{
			UNKNOWN,
			INTEGRAL,
			FRACTIONAL
		}

		#endregion
		// Instance Values
		private string _value;
		private string _raw;
		private bool _isValid;
		private DomainEnum _domain;
		private int _intValue;
		private double _doubleValue;

		#region Instance Properties

		// properties
		public bool IsValid { get { return _isValid; } }
		public DomainEnum Domain { get { return _domain; } }

		/// <summary>
		/// A FRACTIONAL constant throws here. UNKNOWN is allowed, so an unmatched or null string
		/// reads as 0.
		/// </summary>
		public int IntValue
		{
			get
			{
				if (_domain != DomainEnum.UNKNOWN && _domain != DomainEnum.INTEGRAL)
					throw new Exception(string.Format("Trying to reference constant {0} as wrong numerical type", _raw));
				return _intValue;
			}
		}
		/// <summary>
		/// Works like IntValue the other way round: INTEGRAL throws and UNKNOWN returns 0.
		/// </summary>
		public double DoubleValue
		{
			get
			{
				if (_domain != DomainEnum.UNKNOWN && _domain != DomainEnum.FRACTIONAL)
					throw new Exception(string.Format("Trying to reference constant {0} as wrong numerical type", _raw));
				return _doubleValue;
			}
		}

		#endregion

		#region Constructor
		// Constructor
		public Constant(string value)
		{
			_raw = value;
			// A null string returns at once, leaving IsValid false, Domain UNKNOWN and ToString
			// null.
			if (_raw == null)
				return;
			// Digit separators are dropped before matching, so 1_000 parses as 1000.
			_value = _raw.Replace("_", "");

			if (_decimal.IsMatch(_value))
			{
				_domain = _value.Contains('.') ? DomainEnum.FRACTIONAL : DomainEnum.INTEGRAL;
				_isValid = true;
				if (_domain == DomainEnum.FRACTIONAL)
				{
					try
					{
						// The point is the decimal separator whatever the current culture.
						_doubleValue = System.Convert.ToDouble(_value, System.Globalization.CultureInfo.InvariantCulture);
						_isValid = true;
					}
					catch (FormatException)
					{
						_doubleValue = 0;
						_isValid = false;
					}
					catch (OverflowException)
					{
						_doubleValue = 0;
						_isValid = false;
					}
				}
				else
				{
					try
					{
						// Convert.ToInt32 follows the current culture and throws OverflowException
						// beyond the int range, for example 3000000000, which is caught and marked
						// invalid.
						_intValue = System.Convert.ToInt32(_value);
						_isValid = true;
					}
					catch (FormatException)
					{
						_intValue = 0;
						_isValid = false;
					}
					catch (OverflowException)
					{
						_intValue = 0;
						_isValid = false;
					}
				}
			}
			else if (_hex.IsMatch(_value))
			{
				_domain = DomainEnum.INTEGRAL;
				// The 16# prefix is dropped and the rest is read in base 16, so 16#1F gives 31.
				_value = _value.Substring(3);
				try
				{
					_intValue = System.Convert.ToInt32(_value, 16);
					_isValid = true;
				}
				catch (FormatException)
				{
					_intValue = 0;
					_isValid = false;
				}
				catch (OverflowException)
				{
					_intValue = 0;
					_isValid = false;
				}
			}
			else if (_bin.IsMatch(_value))
			{
				_domain = DomainEnum.INTEGRAL;
				// The 2# prefix is dropped the same way, so 2#101 gives 5.
				_value = _value.Substring(2);
				try
				{
					_intValue = System.Convert.ToInt32(_value, 2);
					_isValid = true;
				}
				catch (FormatException)
				{
					_intValue = 0;
					_isValid = false;
				}
				catch (OverflowException)
				{
					_intValue = 0;
					_isValid = false;
				}
			}
		}

		#endregion

		// Methods
		public override string ToString()
		{
			return _raw;
		}
	}

}
