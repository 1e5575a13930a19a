/*
 * Keeps per-machine settings as a flat string-to-string JSON map in setting.json beside the
 * executable, with .bak and .tmp siblings used for recovery and swapping. Each get and set takes
 * the static Gate lock and reloads the whole map through LoadUnlocked, so no in-memory copy can go
 * stale. set then writes the whole map back through SaveUnlocked. Reads fall back to the backup
 * when the main file is missing, blank or unparsable.
 */
using DalraVan.Modules.Core.Classes;

namespace DalraVan.Modules.Setting.Model;

public class SettingLocalModel
{
    public string key { get; set; }
    public string value { get; set; }

    /// <summary>
    /// Shared by all calls in this process; the Unlocked helpers assume it is already held.
    /// </summary>
    private static readonly object Gate = new();

    private static string MainPath => AppDomain.CurrentDomain.BaseDirectory + "setting.json";
    private static string BakPath  => MainPath + ".bak";
    private static string TmpPath  => MainPath + ".tmp";

    public static void set( string key, object value )
    {
        lock ( Gate ) {
            Dictionary<string, string> setting = LoadUnlocked();
            // A null value is stored as an empty string, and setBool relies on ToString to store
            // "1" or "0".
            setting[key] = (value ?? "").ToString();
            SaveUnlocked( setting );
        }
    }

    public static void setBool( string key, bool value )
    {
        set( key, value ? 1 : 0 );
    }

    public static string? get( string key, string? _default = null )
    {
        lock ( Gate ) {
            Dictionary<string, string> setting = LoadUnlocked();
            return setting.TryGetValue( key, out var value ) ? value : _default;
        }
    }

    public static bool getBool( string key, bool _default = false )
    {
        string? value = get( key );
        if ( value is null ) {
            return _default;
        }

        // Only the exact text "1" reads as true; "0", "true" or any other stored text reads as
        // false.
        return value == "1";
    }

    private static Dictionary<string, string> LoadUnlocked()
    {
        Dictionary<string, string>? fromMain = TryRead( MainPath );
        if ( fromMain is not null ) {
            return fromMain;
        }

        Dictionary<string, string>? fromBak = TryRead( BakPath );
        if ( fromBak is not null ) {
            // Rewrites the main file from the backup so the next load reads it directly.
            string rebuilt = Serialize( fromBak );
            if ( !string.IsNullOrWhiteSpace( rebuilt ) ) {
                TryWriteRaw( MainPath, rebuilt );
            }

            return fromBak;
        }

        return new Dictionary<string, string>();
    }

    private static Dictionary<string, string>? TryRead( string path )
    {
        try {
            if ( !File.Exists( path ) ) {
                return null;
            }

            string json = File.ReadAllText( path );
            if ( string.IsNullOrWhiteSpace( json ) ) {
                return null;
            }

            return CoreHelper.jsonDecode<Dictionary<string, string>>( json );
        }
        catch {
            return null;
        }
    }

    private static void SaveUnlocked( Dictionary<string, string> setting )
    {
        string content = Serialize( setting );
        if ( string.IsNullOrWhiteSpace( content ) || content == "null" ) {
            return;
        }
        try {
            File.WriteAllText( TmpPath, content );
            if ( File.Exists( MainPath ) ) {
                // File.Replace moves the temp file over the main one and keeps the previous main
                // file as the backup that LoadUnlocked falls back to.
                File.Replace( TmpPath, MainPath, BakPath );
            }
            else {
                File.Move( TmpPath, MainPath );
            }
        }
        catch {
            // If the swap fails, the content is written straight to the main file and any leftover
            // temp file is removed, with both errors swallowed.
            try { File.WriteAllText( MainPath, content ); } catch { }
            try {
                if ( File.Exists( TmpPath ) ) File.Delete( TmpPath );
            } catch { }
        }
    }

    private static string Serialize( Dictionary<string, string> setting )
    {
        try {
            return CoreHelper.jsonEncode( setting );
        } catch {
            return null;
        }
    }

    private static void TryWriteRaw( string path, string content )
    {
        try {
            if ( !string.IsNullOrWhiteSpace( content ) ) {
                File.WriteAllText( path, content );
            }
        } catch {
        }
    }
}
