/*
 * Stores database-held settings as rows of the settings table, with both key and value passed
 * through StringEncoder.Encrypt, and keeps decrypted values in a per-process cache keyed by the
 * plain key. set drops the cache entry before writing, so the next get re-reads the row. get fills
 * the cache on a miss, including a null for keys with no row. getCurrency and getLicenseDateTrial
 * build on get and set.
 */
using System.Collections.Concurrent;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using SqlKata;
using SqlKata.Execution;

namespace DalraVan.Modules.Setting.Model
{

    public class SettingModel : BaseModel
    {
        [IgnoreAttribute]
        public int id { get; set; }
        public int user_id { get; set; }
        public string key { get; set; }
        public object value { get; set; }

        public SettingModel() : base()
        {
            table = "settings";
            useCacheConnection = false;
        }

        /// <summary>
        /// Plain-key cache of decrypted stored values (null when none); it is per process, so changes
        /// written by another machine appear only after reset.
        /// </summary>
        public static ConcurrentDictionary<string, string> _cache = new();

        public static void set( string key, object value )
        {
            _cache.TryRemove( key, out _ );
            // Lookup by encrypted key only finds the row if Encrypt gives the same output each
            // time for the same input; value must be non-null because ToString is called on it.
            key         = StringEncoder.Encrypt( key );
            value       = StringEncoder.Encrypt( value.ToString() );

            var settings = new SettingModel().Query()
                .Where( "key", key )
                .Get<SettingModel>();

            // Lookup is by key alone, not user_id; only the first matching row is updated, and a
            // new row takes user_id from the logged-in user.
            if ( settings.Count() > 0 ) {
                settings.First().update( new { value } );
            }
            else {
                new SettingModel().Insert( new { key, value, user_id = global::Modules.Login.Auth.userId } );
            }
        }

        public static void setBool( string key, bool value )
        {
            set( key, value ? 1 : 0 );
        }

        public static string? get( string key, string? _default = null )
        {
            if ( _cache.TryGetValue( key, out var cachedValue ) ) {
                return cachedValue ?? _default;
            }

            var encryptedKey = StringEncoder.Encrypt( key );

            var settings = new SettingModel().Query()
                .Where( "key", encryptedKey )
                .Get<SettingModel>();

            string? value = null;

            if ( settings.Count() > 0 ) {
                value = StringEncoder.Decrypt( (string)settings.First().value );
            }

            // Caching the null for a missing row means later calls return the default without a
            // query until set or reset runs.
            _cache[key] = value;
            return value ?? _default;
        }

        public static bool getBool( string key, bool _default = false )
        {
            string? value = get( key );
            if ( value is null ) {
                return _default;
            }

            return value == "1";
        }

        public static void reset()
        {
            _cache.Clear();
        }


        public static string currency       = "تومان";
        public static string currencyPrefix = " (تومان)";

        public static string getCurrency()
        {
            currency            = get( "currency", "تومان" );
            // Refreshes both static labels; for example, a stored value X gives currencyPrefix "
            // (X)".
            currencyPrefix      = " (" + currency + ")";

            return currency;
        }

        public static DateTime getLicenseDateTrial()
        {
            var sdate = get( "license_date_trial" );

            if ( string.IsNullOrEmpty( sdate ) ) {
                // The first call with no stored date records the current moment as the trial
                // start. Later calls parse that text back, so Carbon.Parse must accept what
                // ToString produced when it was stored.
                var now = Carbon.Now();
                set( "license_date_trial", now );
                return now;
            }

            return Carbon.Parse( sdate );
        }
    }
}
