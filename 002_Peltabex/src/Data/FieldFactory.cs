/*
 * Turns one JSON field object into the matching IField subclass by reading its "type" string, and
 * each subclass then parses the rest of the object itself. The type strings here match the ones
 * each field class writes back in LoadToData, so a field saved by this code is rebuilt as the same
 * class.
 */
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
    public static class FieldFactory
    {
        public static IField Build(JObject data)
        {
            // The lookup is case-sensitive, so "Phone" matches no case.
            var fieldType = data.Value<string>("type");
            switch (fieldType)
            {
                case "phone":
                    {
                        return new PhoneNumberField(data);
                    }
                case "email":
                    {
                        return new EmailField(data);
                    }
                case "url":
                    {
                        return new UrlField(data);
                    }
                case "address":
                    {
                        return new AddressField(data);
                    }
                case "twitter":
                    {
                        return new TwitterField(data);
                    }
                case "linkedin":
                    {
                        return new LinkedInField(data);
                    }
                case "custom":
                    {
                        return new CustomField(data);
                    }
                case "impp":
                    {
                        return new IMPPField(data);
                    }
                case "background":
                    {
                        return new BackgroundField(data);
                    }
                case "title":
                    {
                        return new TitleField(data);
                    }
                case "company":
                    {
                        return new CompanyField(data);
                    }
                case "person_name":
                    {
                        return new PersonNameField(data);
                    }
                case "company_name":
                    {
                        return new CompanyNameField(data);
                    }
            }
            // An unknown or missing type returns null, so callers must check the result before
            // using it.
            return null;
        } 
    }
}
