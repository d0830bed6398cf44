/*
 * Turns each ContactType into a display word, "Person" or "Company", and throws ArgumentException
 * for any other value.
 */
using System;
using static Peltabex.Data.ContactType;

namespace Peltabex.Data
{
  public static class ContactTypeExtensions
  {
    public static string FriendlyName(this ContactType type)
    {
      switch (type)
      {
        case ContactTypePerson: return "Person";
        case ContactTypeCompany: return "Company";
      }
      throw new ArgumentException("invalid ContactType value", nameof(type));
    }
  }
}
