/*
 * Holds an authenticated session: its token, guest pass, accounts and any pending two-factor
 * challenge. A Session is built either from a SessionBuilder or from JSON, and is turned back into
 * either one through the paired LoadToBuilder and LoadToData overrides. Each of these first calls
 * the Entity base, so the shared fields travel with it. Accounts starts as an empty list, so
 * Account and the debug output have a list to work on before anything is loaded. Equality and
 * hashing cover token, guest pass, challenge and accounts on top of the base fields.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

using Peltabex.Lib;

// Namespaces
namespace Peltabex.Data
{
    public sealed class Session : Entity<SessionBuilder>, IEquatable<Session>
    {
        // Properties
        public string Token { get; private set; }

        /// <summary>
        /// Gets the guest pass that allows this user to book a new account.
        /// </summary>
        /// <value>The guest pass.</value>
        public string GuestPass { get; private set; }

        public AccountList Accounts { get; private set; } = new AccountList();

        /// <summary>
        /// Gets the challenge. This is not null in scenarios where an external
        /// authentication has been triggered.
        /// </summary>
        /// <value>The challenge.</value>
        public TwoFactorChallenge Challenge { get; private set; }

        /// <summary>
        /// Gets the first account.
        /// </summary>
        /// <value>The account.</value>
        public Account Account { get { return Accounts.First(); } }

        /// <summary>
        /// True exactly when a challenge has been loaded; LoadFromData sets Challenge only when the
        /// JSON has a challenge object.
        /// </summary>
        public bool IsPendingChallenge { get { return Challenge != null; } }

        /// <summary>
        /// Passes the token through StringHelpers.Truncate with a limit of 6 and a three-asterisk
        /// marker, while DebugAnnotations uses four asterisks.
        /// </summary>
        public string TruncatedToken { get { return StringHelpers.Truncate(Token, 6, "***"); } }


        // Private 

        private Session() { }

        public Session(SessionBuilder builder)
        {
            LoadFromBuilder(builder);
        }

        protected override void LoadFromBuilder(SessionBuilder builder)
        {
            base.LoadFromBuilder(builder);
            Token = builder.Token;
            Accounts = builder.Accounts;
            Challenge = builder.Challenge;
        }

        protected override void LoadToBuilder(SessionBuilder builder)
        {
            base.LoadToBuilder(builder);
            builder.Token = Token;
            builder.Accounts = Accounts;
            builder.Challenge = Challenge;
        }

        public Session(JObject data)
        {
            LoadFromData(data);
        }

        /// <summary>
        /// Writes the keys that LoadFromData reads, so a session can round-trip through JSON;
        /// accounts and challenge are left out when null rather than written as null.
        /// </summary>
        protected override void LoadToData(JObject data)
        {
            base.LoadToData(data);
            data["object"] = "session";
            data["token"] = Token;
            data["guest_pass"] = GuestPass;
            if (Accounts != null)
            {
                data["accounts"] = Accounts.ToJsonData(true);
            }
            if (Challenge != null)
            {
                var challengeData = new JObject();
                challengeData["id"] = Challenge.ID;
                challengeData["phone_number_suffix"] = Challenge.PhoneNumberSuffix;
                data["challenge"] = challengeData;
            }
        }

        protected override void LoadFromData(JObject data)
        {
            base.LoadFromData(data);

            // A null object leaves every property at its current value.
            if (data == null)
            {
                return;
            }
            Token = data.Value<string>("token");
            GuestPass = data.Value<string>("guest_pass");
            // Accounts is always replaced, even when the key is absent, in which case null is
            // handed to the AccountList constructor.
            Accounts = new AccountList(data.Value<JObject>("accounts"));
            var challengeData = data.Value<JObject>("challenge");
            // Without a challenge object the current Challenge is kept, which for a new Session is
            // null.
            if (challengeData != null)
            {
                Challenge = new TwoFactorChallenge
                {
                    ID = challengeData.Value<string>("id"),
                    PhoneNumberSuffix = challengeData.Value<string>("phone_number_suffix")
                };
            }
        }

        /// <summary>
        /// Adds token, challenge and account descriptions to the base annotations; a null object
        /// gives an empty value after the equals sign.
        /// </summary>
        protected override void DebugAnnotations(List<string> annotations)
        {
            base.DebugAnnotations(annotations);
            // A missing or short token is written as it is, without a throw.
            annotations.Add("Token=" + StringHelpers.Truncate(Token, 6, "****"));
            annotations.Add("Challenge=" + (Challenge != null ? Challenge.ToString() : null));
            annotations.Add("Accounts=" + (Accounts != null ? Accounts.ToString() : null));
        }

        /// <summary>
        /// Rejects null and non-Session objects before the typed comparison, so a Session never
        /// equals an object of another type.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var objSession = obj as Session;
            if (objSession == null)
            {
                return false;
            }

            return Equals(objSession);
        }

        /// <summary>
        /// Strings compare by value; challenge and accounts use their own Equals through
        /// object.Equals, which also treats two nulls as equal.
        /// </summary>
        public bool Equals(Session other)
        {
            if (other == null)
            {
                return false;
            }

            // GuestPass takes part in equality, as in the hash.
            return
                base.Equals(other) &&
                string.Equals(Token, other.Token) &&
                string.Equals(GuestPass, other.GuestPass) &&
                object.Equals(Challenge, other.Challenge) &&
                object.Equals(Accounts, other.Accounts);
        }

        /// <summary>
        /// Null fields are replaced with empty values so no null is dereferenced; unchecked lets
        /// the multiply-and-add sum wrap on overflow instead of failing in a checked build.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return
                    (base.GetHashCode() * 31) +
                    ((Token ?? string.Empty).GetHashCode() * 31) +
                    ((GuestPass ?? string.Empty).GetHashCode() * 31) +
                    ((Accounts ?? new AccountList()).GetHashCode() * 31) +
                    (Challenge ?? new TwoFactorChallenge()).GetHashCode();
            }
        }
    }
}
