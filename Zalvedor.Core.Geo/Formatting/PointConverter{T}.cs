/*
 * Lets the component-model conversion machinery turn text into a point of type T and back, and
 * build a point from separate Latitude and Longitude values. A subclass supplies Create and
 * TryParse. ConvertFrom sends strings through TryParse. ConvertTo always writes the invariant
 * form, whatever culture it is given. CreateInstance passes the two property values to Create.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Zalvedor.Core.Geo.Formatting
{
    /// <summary>
    /// Converts a point from text through TryParse and to text through PositionFormat.Invariant, and
    /// creates one from its Latitude and Longitude property values.
    /// </summary>
    public abstract class PointConverter<T> : ExpandableObjectConverter where T : IFormattablePosition
    {
        protected abstract T Create(double lat, double lon);

        protected abstract bool TryParse(string text, out T t);

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                if (TryParse(text, out var t))
                    return t;
                // A refused string surfaces as FormatException rather than as a default point; the
                // tests rely on this for text such as "91, 0".
                throw new FormatException($"'{text}' is not a position");
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The culture argument is not used here, so the text is the same under every culture,
            // e.g. "51.5000000,-0.1166667".
            if (destinationType == typeof(string) && value is T t)
                return PositionFormat.Invariant.Format(t);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) => true;

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Each value must be a boxed double; a boxed int or any other type makes the unboxing
            // cast throw.
            return Create((double)propertyValues["Latitude"], (double)propertyValues["Longitude"]);
        }
    }
}
