/*
 * Immutable postal address whose five parts are whitespace-collapsed and trimmed on construction.
 * Any two all-blank addresses are equal; otherwise each part is compared ordinally.
 */
using Peltabex.Lib;
using System;

namespace Peltabex.Data
{

  /// <summary>
  /// matches the "address" object.
  /// </summary>
  public struct Address : IEquatable<Address>
  {
    /// <summary>
    /// Its fields are null rather than empty strings, yet IsEmpty is true and it equals a
    /// constructed all-blank address.
    /// </summary>
    public static readonly Address Empty = default(Address);

    public string Street { get; }

    public string Locality { get; }

    public string Region { get; }

    public string PostalCode { get; }

    public string Country { get; }

    public Address(string street, string locality, string region, string postalCode, string country)
    {
      // TrimAndReduce turns null into an empty string and collapses runs of two or more whitespace
      // characters into one space, so "  12   Main St " becomes "12 Main St".
      Street = street.TrimAndReduce();
      Locality = locality.TrimAndReduce();
      Region = region.TrimAndReduce();
      PostalCode = postalCode.TrimAndReduce();
      Country = country.TrimAndReduce();
    }

    public bool HasStreet => !string.IsNullOrWhiteSpace(Street);
    public bool HasLocality => !string.IsNullOrWhiteSpace(Locality);
    public bool HasRegion => !string.IsNullOrWhiteSpace(Region);
    public bool HasPostalCode => !string.IsNullOrWhiteSpace(PostalCode);
    public bool HasCountry => !string.IsNullOrWhiteSpace(Country);
    public bool IsEmpty => !(HasStreet || HasLocality || HasRegion || HasPostalCode || HasCountry);

    public bool Equals(Address other)
    {
      // Needed because Empty holds nulls while constructed blanks hold empty strings, which
      // string.Equals would treat as different.
      if (IsEmpty && other.IsEmpty)
        return true;

      return string.Equals(Street, other.Street)
        && string.Equals(Locality, other.Locality)
        && string.Equals(Region, other.Region)
        && string.Equals(PostalCode, other.PostalCode)
        && string.Equals(Country, other.Country);
    }

    public override bool Equals(object obj)
    {
      if (!(obj is Address)) return false;
      var other = (Address)obj;
      return Equals(other);
    }

    // Null and empty fields hash alike, as Equals treats them alike.
    public override int GetHashCode()
      => (Street ?? string.Empty).GetHashCode() * 31
       + (Locality ?? string.Empty).GetHashCode() * 31
       + (Region ?? string.Empty).GetHashCode() * 31
       + (PostalCode ?? string.Empty).GetHashCode() * 31
       + (Country ?? string.Empty).GetHashCode();
  }
}
