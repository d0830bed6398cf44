/*
 * Turns contact fields into display strings. RendererForField picks a renderer by the field's
 * runtime type, and each renderer supplies a DisplayValue and optionally a DisplayLabel.
 * FieldRenderer<T> holds the typed field and derives HasLabel from DisplayLabel, though several
 * renderers report a label unconditionally. Address values are assembled into up to three lines,
 * phone, LinkedIn and Twitter values are reformatted, and the rest are shown as stored.
 */
using System.Text;
using Peltabex.Data;

namespace Peltabex.UI.Contacts
{
    static class FieldRendererFactory
    {
        public static IFieldRenderer RendererForField(IField field)
        {
            // Cases are tried top to bottom, so a field matching two patterns gets the earlier
            // renderer. A null field or any unlisted type falls to default and yields null.
            switch (field)
            {
                case AddressField f:        return new AddressFieldRenderer(f);
                case PhoneNumberField f:    return new PhoneNumberFieldRenderer(f);
                case LinkedInField f:       return new LinkedInFieldRenderer(f);
                case TwitterField f:        return new TwitterFieldRenderer(f);
                case IMPPField f:           return new ImppFieldRenderer(f);
                case StringField f:         return new StringValueFieldRenderer(f);
                case CompanyField f:        return new CompanyFieldRenderer(f);
                default:                    return null;
            };
        }
    }

    public abstract class FieldRenderer<T> : IFieldRenderer where T : IField
    {
        public FieldRenderer(T field)
        {
            Field = field;
        }

        public abstract string DisplayValue { get; }

        public T Field { get; }

        /// <summary>
        /// Null by default, which makes HasLabel false unless a subclass overrides either member.
        /// </summary>
        public virtual string DisplayLabel => null;

        public virtual bool HasLabel => !string.IsNullOrEmpty(DisplayLabel);
    }

    public class StringValueFieldRenderer : FieldRenderer<StringField>
    {
        public StringValueFieldRenderer(StringField field) : base(field)
        {

        }

        public override string DisplayLabel => Field.Label;

        public override string DisplayValue => Field.Value;

        /// <summary>
        /// Reports a label even when Field.Label is empty.
        /// </summary>
        public override bool HasLabel => true;
    }

    public class AddressFieldRenderer : FieldRenderer<AddressField>
    {
        public AddressFieldRenderer(AddressField field) : base(field)
        {

        }

        public override string DisplayLabel => Field.Label;

        public override string DisplayValue 
        { 
            get 
            { 
                // The lines are: street; then locality, region and postal code; then country. With
                // locality "A", region "B" and postal code "C", the middle line is "A B, C"; with
                // only "C" it is just "C". Every appended line ends in a line break, which the
                // final Trim removes.
                var address = Field.Value;

                var builder = new StringBuilder();

                if (address.HasStreet)
                {
                    builder.AppendLine(address.Street);
                }

                if (address.HasLocality || address.HasRegion || address.HasPostalCode)
                {
                    var l = "";
                    if (address.HasLocality)
                    {
                        l += address.Locality;
                    }
                    if (address.HasRegion)
                    {
                        if (l.Length > 0)
                        {
                            l += " ";
                        }
                        l += address.Region;
                    }
                    if (address.HasPostalCode)
                    {
                        if (l.Length > 0)
                        {
                            l += ", ";
                        }
                        l += address.PostalCode;
                    }
                    builder.AppendLine(l);
                }

                if (address.HasCountry)
                {
                    // The stored country value is printed as is, not mapped to a country name.
                    builder.AppendLine(address.Country);
                }

                return builder.ToString().Trim();
            } 
        }
    }

    public class PhoneNumberFieldRenderer : FieldRenderer<PhoneNumberField>
    {
        public PhoneNumberFieldRenderer(PhoneNumberField field) : base(field)
        {

        }

        /// <summary>
        /// Formatting is delegated to the app's globalization service.
        /// </summary>
        public override string DisplayValue => App.Globalization.FormatPhoneNumber(Field.Value);

        public override string DisplayLabel => Field.Label;
    }

    public class LinkedInFieldRenderer : FieldRenderer<LinkedInField>
    {
        public LinkedInFieldRenderer(LinkedInField field) : base(field)
        {

        }

        public override string DisplayValue 
        { 
            get 
            { 
                // Without a username the raw value is shown; with username X the value is "/in/X".
                if (string.IsNullOrEmpty(Field.Username))
                {
                    return Field.Value;
                }
                return $"/in/{Field.Username}";
            }
        }

        public override string DisplayLabel => "LinkedIn";
    }
    
    public class TwitterFieldRenderer : FieldRenderer<TwitterField>
    {
        public TwitterFieldRenderer(TwitterField field) : base(field)
        {

        }

        /// <summary>
        /// An empty value still renders as a lone "@".
        /// </summary>
        public override string DisplayValue => $"@{Field.Value}";

        public override string DisplayLabel => "Twitter";
    }

    public class ImppFieldRenderer : FieldRenderer<IMPPField>
    {
        public ImppFieldRenderer(IMPPField field) : base(field)
        {

        }

        /// <summary>
        /// String concatenation turns a null network or label into empty text, so network "N" with
        /// no label gives "N ()".
        /// </summary>
        public override string DisplayLabel => Field.Network + " (" + Field.Label + ")";

        public override string DisplayValue => Field.Value;

        public override bool HasLabel => true;
    }

    public class CompanyFieldRenderer : FieldRenderer<CompanyField>
    {
        public CompanyFieldRenderer(CompanyField field) : base(field)
        {

        }

        public override string DisplayLabel => "Company";

        /// <summary>
        /// Shows the company's display name rather than the field's raw value.
        /// </summary>
        public override string DisplayValue => Field.Value.DisplayName;

        public override bool HasLabel => true;
    }
}
