using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;

namespace Elrora.Shared
{
	/// <summary>
	/// Three-valued Boolean that can convert back and forth from bool.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(TriBoolConverter))]
	[System.CLSCompliant(true)]
	public struct TriBool : IFormattable, IComparable
	{
		public TriBool(TriBoolValue value)
		{
			_value = value;
		}

		public TriBool(bool value)
		{
			this._value = value ? TriBoolValue.Yes : TriBoolValue.No;
		}

		public const TriBoolValue No = TriBoolValue.No;
		public const TriBoolValue Yes = TriBoolValue.Yes;
		public const TriBoolValue Default = TriBoolValue.Default;

		private TriBoolValue _value;

		public TriBoolValue Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public bool IsSet
		{
			get { return _value != TriBoolValue.Default; }
		}

		/// <summary>
		/// Unset sorts below both set values; set values compare by their enum order. The cast
		/// throws if obj is not a TriBool, and unboxing null throws too.
		/// </summary>
		public int CompareTo(object obj)
		{
			TriBool other = (TriBool) obj;

			// if this is unset, compare unset's
			if (!IsSet && !other.IsSet)
				return 0;

			// if this is unset but other is set, return other>this
			if (!IsSet)
				return -1;

			// if other is unset but this is set, return this>other
			if (!other.IsSet)
				return 1;

			// both are set, do a real compare
			return Value.CompareTo(other.Value);
		}

		public override string ToString()
		{
			return ToString(null, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The format and provider are ignored, so the text is always the enum name, such as "Yes"
		/// or "Default".
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			return Value.ToString();
		}

		/// <summary>
		/// Lets callers supply the meaning of Default instead of going through the throwing bool
		/// conversion.
		/// </summary>
		public bool GetValue(bool defaultValue)
		{
			if(_value == TriBoolValue.Default)
				return defaultValue;

			return _value == TriBoolValue.Yes;
		}

		/// <summary>
		/// Converting an unset value throws, so callers that may hold Default should use GetValue
		/// instead.
		/// </summary>
		public static implicit operator bool(TriBool tb)
		{
			// If the caller can't handle an unset value, they shouldn't
			// be using the implicit operator.
			if (!tb.IsSet)
				throw (new ElroraException("E_ValueNotSet"));

			return (tb.Value == TriBoolValue.Yes);
		}

		// Allows the following without casting:
		// TriBool t = true;
		public static implicit operator TriBool(bool b)
		{
			return new TriBool(b);
		}

		// Allows the following without casting:
		// TriBool t = 1;
		public static implicit operator TriBool(int i)
		{
			if (i == 1)
				return new TriBool(TriBool.Yes);
			else if (i == 0)
				return new TriBool(TriBool.No);
			else
				return TriBool.Default;
		}

		// Allows the following without casting:
		// int i = new TriBool(TriBool.Yes);
		public static implicit operator int(TriBool tb)
		{
			return (int)tb.Value;
		}

		// Allows the following without casting:
		// TriBool t = TriBool.Yes;
		public static implicit operator TriBool(TriBoolValue v)
		{
			return new TriBool(v);
		}

		// Allows the following without casting:
		// TriBoolValue t = new TriBool(TriBool.Yes);
		public static implicit operator TriBoolValue(TriBool tb)
		{
			return tb.Value;
		}

		/// <summary>
		/// Empty or null text means Default. The words are matched without case, but the one-letter
		/// and digit forms are case-sensitive, so "y" is rejected while "Y" and "yes" pass.
		/// </summary>
		public static TriBool FromString(string value)
		{
			if (value == null || value.Length == 0)
				return TriBool.Default;

			if (String.Compare(value, "Default", true) == 0 || value == "D")
				return TriBool.Default;

			if (String.Compare(value, "Yes", true) == 0 || String.Compare(value, "True", true) == 0 || value == "T" || value == "1" || value == "Y")
				return TriBool.Yes;

			if (String.Compare(value, "No", true) == 0 || String.Compare(value, "False", true) == 0 || value == "F" || value == "0" || value == "N")
				return TriBool.No;

			// Text matching none of the accepted forms throws rather than falling back to Default.
			throw (new System.InvalidCastException());
		}
	}

	/// <summary>
	/// Lets designers and property grids edit TriBool as text, save it through its TriBoolValue
	/// constructor, and offer the three values as a fixed drop-down.
	/// </summary>
	internal class TriBoolConverter : TypeConverter
	{
		// Here we tell the framework that we can convert from any normal
		// CLS bool to a TriBool. Basically this is for the benefit
		// of the runtime.
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
		{
			if (sourceType == typeof(string) || sourceType == typeof(bool) || sourceType == typeof(TriBoolValue))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		// Here we tell the framework that we can convert a TriBool back
		// into a CLS bool or a string.
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) 
		{
			if (destinationType == typeof(string) || destinationType == typeof(bool) || destinationType == typeof(TriBoolValue) || destinationType == typeof(InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		// Here we handle the actually converting from types that CanConvertFrom
		// said that we could convert.
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) 
		{
			// Only enum names or their numbers parse here, case-insensitively, so the short forms
			// that FromString accepts, such as "Y" or "T", fail in the designer.
			if (value is string)
				return new TriBool((TriBoolValue)Enum.Parse(typeof(TriBoolValue), value as string,true));
			if (value is bool)
				return new TriBool((bool)value);
			if (value is TriBoolValue)
				return new TriBool((TriBoolValue)value);
			return base.ConvertFrom(context, culture, value);
		}

		// Here we handle the actually converting from TriBool to anything CanConvertTo
		// said that we could convert to.
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null) 
			{
				throw new ArgumentNullException("destinationType");
			}

			if (destinationType == typeof(string)) 
			{
				if (value == null) 
				{
					return null;
				}
				return (((TriBool)value)).ToString(null, culture);
			}

			if (destinationType == typeof(bool))
			{
				// Goes through the implicit bool operator, so converting a Default value throws
				// ElroraException.
				return (bool)(TriBool)value;
			}

			if (destinationType == typeof(TriBoolValue))
			{
				return (((TriBool)value)).Value;
			}

			// A System.ComponentModel.Design.Serialization.InstanceDescriptor
			// holds instances of objects. This is used, for example, when
			// the designer serializes a TriBool. This tells it here what type to
			// look for when loading.
			if (destinationType == typeof(InstanceDescriptor)) 
			{
				// Names the public TriBool(TriBoolValue) constructor so serialized designer code
				// rebuilds the value with all three states intact.
				TriBool tb = (TriBool)value;
				object[] args = new object[] { tb.Value };
				Type[] argTypes = new Type[] { typeof(TriBoolValue) };
				ConstructorInfo constructor = typeof(TriBool).GetConstructor(argTypes);

				return new InstanceDescriptor(constructor, args);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		// Here we're forced to declare that we support a list of values for a TriBool
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) 
		{
			return true;
		}

		// Here we're forced to declare that the list of values for a TriBool is
		// not only supported, but can't be extended by the user at design-time.
		// In otherwords, the list of valid values is exclusive to the three
		// values supported by TriBool itself.
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) 
		{
			return true;
		}

		// Here we're forced to actually return the collection of the three values
		// that the TriBool supports. We could support, say, only True and False if
		// we wanted to exclude the need for the Default value.
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) 
		{
			TriBool[] list = new TriBool[3];
			list[0] = new TriBool(TriBoolValue.Default);
			list[1] = new TriBool(TriBoolValue.Yes);
			list[2] = new TriBool(TriBoolValue.No);
			return new StandardValuesCollection(list);
		}
	}
}
