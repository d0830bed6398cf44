/*
 * Holds the ID and phone number suffix of a pending two-factor challenge, as read and written by
 * Session, and compares challenges by those two values.
 */
using System;

namespace Peltabex.Data
{
    public sealed class TwoFactorChallenge : IEquatable<TwoFactorChallenge>
    {
        // Properties
        public string ID { get; set; }
        public string PhoneNumberSuffix { get; set; }


        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var objTFC = obj as TwoFactorChallenge;
            if (objTFC == null)
            {
                return false;
            }

            return Equals(objTFC);
        }

        public bool Equals(TwoFactorChallenge other)
        {
            if (other == null)
            {
                return false;
            }

            return string.Equals(ID, other.ID) && string.Equals(PhoneNumberSuffix, other.PhoneNumberSuffix);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // XORs the two string hashes with null treated as empty, so an ID and a suffix
                // holding the same string cancel to zero.
                return (ID ?? string.Empty).GetHashCode() ^ (PhoneNumberSuffix ?? string.Empty).GetHashCode();
            }
        }

        public override string ToString()
        {
            // Session's debug annotations show this text.
            return string.Format("[TwoFactorChallenge: ID={0}, PhoneNumberSuffix={1}]", ID, PhoneNumberSuffix);
        }
    }
}
