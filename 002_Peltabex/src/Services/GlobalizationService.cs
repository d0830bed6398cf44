/*
 * Formats and parses phone numbers for the device's region, and serves the country list from the
 * environment's JSON resource. The constructor, and every DeviceLocaleChangedMessage after it,
 * copies the device cultures into the process-wide defaults and then loads the phone-number
 * library, region code and country code on a background task. Until that task has run, _util is
 * null. Parse catches the resulting exception and returns null, so the formatting methods return
 * their input unchanged and GetExamplePhoneNumber returns null.
 */
using Peltabex.Api;
using Peltabex.Data;
using Peltabex.Lib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Newtonsoft.Json;
using PhoneNumbers;
using Serilog;
using TinyMessenger;

namespace Peltabex.Services
{
    public class GlobalizationService
    {
        readonly AppEnvironmentBase Env;
        readonly ILogger Logger;

        /// <summary>
        /// These three fields are written by the background task in ConfigureForCurrentDeviceLocale
        /// and read by every formatting method.
        /// </summary>
        PhoneNumberUtil _util;
        string _regionCode;
        int _countryCode;

        public GlobalizationService(
            ITinyMessengerHub messageBus,
            ILogger logger,
            AppEnvironmentBase env)
        {
            Logger = logger;
            Env = env;

            ConfigureForCurrentDeviceLocale();

            messageBus.Subscribe<DeviceLocaleChangedMessage>(obj =>
            {
                Logger.Information("Device locale changed");
                ConfigureForCurrentDeviceLocale();
            });
        }

        /// <summary>
        /// Holds -1 when setup failed, a value that matches no parsed number's country code.
        /// </summary>
        public int CurrentCountryCode => _countryCode;

        /// <summary>
        /// Numbers from the device's own country are shown in national form and all others in
        /// international form. For example, with country code 1, a number parsed with code 1 is
        /// formatted nationally and one with code 44 internationally. Input that does not parse is
        /// returned as is.
        /// </summary>
        public string FormatPhoneNumber(string input)
        {
            var number = Parse(input);
            if (number == null)
            {
                return input;
            }

            if (number.HasCountryCode && number.CountryCode == CurrentCountryCode)
            {
                return _util.Format(number, PhoneNumberFormat.NATIONAL);
            }

            return _util.Format(number, PhoneNumberFormat.INTERNATIONAL);
        }

        public string FormatNumberForDialing(string input)
        {
            var number = Parse(input);
            if (number == null)
            {
                return input;
            }

            // The false argument asks for the number without formatting characters, dialled as
            // from the device region.
            return _util.FormatNumberForMobileDialing(number, _regionCode, false);
        }

        /// <summary>
        /// Storage always uses international format, so stored numbers do not depend on the device
        /// region. A number that is not valid, such as a local number without its area code, has
        /// no international form and is stored as typed.
        /// </summary>
        public string FormatForStorage(string input)
        {
            var number = Parse(input);
            if (number == null || !_util.IsValidNumber(number))
            {
                return input;
            }

            return _util.Format(number, PhoneNumberFormat.INTERNATIONAL);
        }

        public string GetExamplePhoneNumber()
        {
            // No example until the background configuration has set the phone util.
            if (_util == null)
                return null;

            var example = _util.GetExampleNumber(_regionCode);
            return _util.FormatInOriginalFormat(example, _regionCode);
        }

        /// <summary>
        /// A number without a leading country code is read as belonging to _regionCode. Only
        /// numbers that pass IsPossibleNumber, a looser test than the IsValidNumber check in
        /// FormatForStorage, are returned; blank input, parse errors and impossible numbers give
        /// null.
        /// </summary>
        PhoneNumber Parse(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return null;

            try
            {
                var number = _util.Parse(input, _regionCode);
                if (_util.IsPossibleNumber(number))
                {
                    return number;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex);
            }

            return null;
        }

        /// <summary>
        /// Reads and deserializes the whole resource on each call, so every caller gets a fresh
        /// list. The list is fully built before the readers are disposed.
        /// </summary>
        public IEnumerable<Country> Countries()
        {
            var serializer = new JsonSerializer();

            using(var stream = Env.CountriesJSON())
            using(var streamReader = new StreamReader(stream))
            using(JsonReader jsonReader = new JsonTextReader(streamReader))
            {
                var countries = serializer.Deserialize<APIResultList<Country>>(jsonReader);
                return countries.Objects;
            }
        }

        /// <summary>
        /// A matching country is placed at the front and also stays in its normal position in the
        /// list. With no match, such as for an empty code, the list is returned unchanged.
        /// </summary>
        public IEnumerable<Country> Countries(string code)
        {
            var countries = Countries();

            var match = CountryFor(countries, code);
            if(match != null)
            {
                return countries.Prepend(match);
            }

            return countries;
        }

        public Country CountryFor(string code)
        {
            return CountryFor(Countries(), code);
        }

        Country CountryFor(IEnumerable<Country> countryList, string code)
        {
            // Compares against the two-letter code ignoring case, so us and US find the same
            // country; the first match wins.
            return countryList.FirstOrDefault(country => string.Equals(country.Alpha2, code, StringComparison.OrdinalIgnoreCase));
        }

        void ConfigureForCurrentDeviceLocale()
        {
            // Configure the current culture for all .NET operations until we support multiple languages,
            // this way we get what the user expects based on their device settings when formatting dates,
            // numbers, currency, etc.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture;

            Logger.Information("Device Locale: {LanguageCode}-{RegionCode}", Env.LanguageCode, Env.CountryCode);
            Logger.Information("Current Culture: {Name} {EnglishName}", CultureInfo.CurrentCulture.Name, CultureInfo.CurrentCulture.EnglishName);
            Logger.Information("Current UI Culture: {Name} {EnglishName}", CultureInfo.CurrentUICulture.Name, CultureInfo.CurrentUICulture.EnglishName);
            Logger.Information("Current Region: {Name} {EnglishName}", RegionInfo.CurrentRegion.Name, RegionInfo.CurrentRegion.EnglishName);

            // Loading runs in the background, so the constructor returns before the phone util is
            // ready. On failure the country code becomes -1, and the region code keeps whatever
            // was assigned before the exception.
            Task.Run(() =>
            {
                var sw = Stopwatch.StartNew();

                try
                {
                    _regionCode = Env.CountryCode;
                    _util = PhoneNumberUtil.GetInstance();
                    _countryCode = _util.GetCountryCodeForRegion(_regionCode);
                }
                catch (Exception e)
                {
                    Logger.TraceException(e);
                    _countryCode = -1;
                }

                Logger.Debug("Initialized libphonenumber, took {Time}s", sw.Elapsed.TotalSeconds);
            });
        }
    }
}
