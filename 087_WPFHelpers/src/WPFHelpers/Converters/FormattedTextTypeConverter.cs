/*
 * Exposes the bracket-tag formatting as a TypeConverter, so a string can become inlines wherever
 * type conversion is applied. It delegates to one FormattedTextConverter created in the
 * constructor. Only the string-to-inlines direction produces a value.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Documents;
using System.Windows.Media;

namespace WPFHelpers.Converters
{
    public class FormattedTextTypeConverter : TypeConverter
    {
        private readonly FormattedTextConverter converter;

        public FormattedTextTypeConverter()
        {
            converter = new FormattedTextConverter();
        }

        /// <inheritdoc/>
        public override object? ConvertFrom( ITypeDescriptorContext? context , CultureInfo? culture , object? value )
        {
            // targetType and parameter are passed as null because Convert reads only value. A null
            // or empty string yields Binding.DoNothing rather than an Inline array.
            return converter.Convert( value , null! , null , culture! );
        }

        /// <inheritdoc/>
        public override object? ConvertTo( ITypeDescriptorContext? context , CultureInfo? culture , object? value , Type? destinationType )
        {
            // default(Inline[]) is null, so this returns null for every destination type.
            return default( Inline[] );
        }

        /// <inheritdoc/>
        public override bool CanConvertFrom( ITypeDescriptorContext? context , Type? sourceType )
        {
            if ( sourceType == typeof( String ) )
                return true;
            return base.CanConvertFrom( context , sourceType );
        }

        /// <inheritdoc/>
        public override bool CanConvertTo( ITypeDescriptorContext? context , Type? destinationType )
        {
            if ( destinationType == typeof( FormattedText ) )
                return true;
            return base.CanConvertTo( context , destinationType );
        }
    }
}
