/*
 * Converts ComplexSingle values to and from text of the form "(real<separator>imaginary)". It also
 * produces an InstanceDescriptor naming the public (float, float) constructor, for property-grid
 * editing and designer code serialization. The steps mirror ComplexDoubleConverter, but parsing
 * uses Single.Parse and formatting uses the round-trip "r" format for floats. On expansion,
 * ComplexDoubleConverter.FilterComplexProperties hides ComplexConjugate and orders the remaining
 * properties.
 */
#pragma warning disable 1591
#pragma warning disable 1587

namespace NationalInstruments.Internal
{
    using NationalInstruments.Restricted;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Globalization;
    using System.Reflection;
    using System.Text.RegularExpressions;
	internal class ComplexSingleConverter : ExpandableObjectConverter
	{
		 public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if(sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
             string s = value as string;
			if( s != null && CanConvertFrom(context, value.GetType()))
			{
				return ConvertValueFromString(culture, s);
			}
			return base.ConvertFrom (context, culture, value);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if(destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor))
			{
				return true;
			}
			
			return base.CanConvertTo (context, destinationType);
		}

		[System.Security.SecuritySafeCritical]
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// A null value falls through to the base converter. Any other value must be a boxed
			// ComplexSingle for the cast.
			if(CanConvertTo(context, destinationType) && value != null) 
			{
				ComplexSingle complexData = (ComplexSingle) value;
				if(destinationType == typeof(string))
				{
					return ConvertValueToString(culture, complexData);
				}
				
				if(destinationType == typeof(InstanceDescriptor))
				{
					return GetInstanceDescriptor(complexData);
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptorCollection coll = base.GetProperties(context, value, attributes);
			// Because the double converter's filter is shared, ComplexSingle's property set must
			// also contain exactly one ComplexConjugate.
			return ComplexDoubleConverter.FilterComplexProperties(coll);
		}

        private static ComplexSingle ConvertValueFromString(CultureInfo culture, string value)
        {
            // Parentheses are replaced by spaces because Single.Parse with a provider tolerates
            // surrounding white space.
            string convertedString = ConvertValueFromStringRegex.Replace(value, " ");
            string listSeparator = ConversionUtility.GetListSeparator(culture);

            string dataReal;
            string dataImaginary;
            ConversionUtility.Separate(convertedString, listSeparator, out dataReal, out dataImaginary);
            // Text that is not a number in the culture's format makes Single.Parse throw
            // FormatException.
            return new ComplexSingle(Single.Parse(dataReal, culture), Single.Parse(dataImaginary, culture));
        }
		
		private static string ConvertValueToString(CultureInfo culture, ComplexSingle complexData)
		{
			string listSeparator = ConversionUtility.GetListSeparator(culture);
			// "r" on a float keeps the digits needed to read back the same float. Real 0.1f and
			// Imaginary 2.5f with separator "," give "(0.1,2.5)".
			return string.Format(culture, "({0:r}{1}{2:r})", complexData.Real, listSeparator, complexData.Imaginary);
		}
		
		[System.Security.SecurityCritical]
		private static InstanceDescriptor GetInstanceDescriptor(ComplexSingle value)
		{		
			Type[] argTypes = new Type[] {typeof(float), typeof(float)};
			object[] args = new object[] {value.Real, value.Imaginary};
            // The argument types must match the (float, float) constructor exactly, and args boxes
            // both floats in the same order.
            ConstructorInfo info = typeof(ComplexSingle).GetConstructor(argTypes, System.Reflection.Accessibility.Public);					
			return new InstanceDescriptor(info, args);
		}
		private static readonly Regex ConvertValueFromStringRegex = new Regex(@"[(]|[)]",     RegexOptions.Compiled );
	}
}
