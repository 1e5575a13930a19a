using System;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.RestApi.Debug
{
    /// <summary>
    /// In-memory log (last N requests) for the REST debug window.
    /// Thread-safe: Request logging from the OWIN thread, reading from the UI thread.
    /// </summary>
    public static class ApiLogStore
    {
        private const int Capacity = 300;
        private static readonly object Gate = new object();
        private static readonly LinkedList<ApiLogEntry> Entries = new LinkedList<ApiLogEntry>();
        private static long _seq;

        /// <summary>Enable/disable recording — to zero the overhead when not debugging.</summary>
        public static bool Enabled = true;

        public static DateTime StartedAt { get; } = DateTime.Now;
        public static long TotalRequests { get; private set; }
        public static long TotalErrors { get; private set; }

        /// <summary>Every time there is a new entry (for window auto-refresh).</summary>
        public static event Action Changed;

        public static ApiLogEntry Create()
        {
            // _seq is incremented outside the lock; concurrent requests can get duplicate ids,
            // which affects reselection in the window.
            return new ApiLogEntry { id = ++_seq, time = DateTime.Now };
        }

        /// <summary>It registers a request entry (called from RequestLoggingHandler).</summary>
        public static void Commit(ApiLogEntry entry)
        {
            // When disabled, nothing is stored and totals stop growing; an entry already created
            // is simply dropped.
            if (!Enabled || entry == null) return;
            lock (Gate)
            {
                // Newest entries are added at the head and the oldest trimmed from the tail, so at
                // most 300 are held and Recent returns newest first.
                Entries.AddFirst(entry);
                while (Entries.Count > Capacity)
                    Entries.RemoveLast();
                TotalRequests++;
                if (entry.is_error) TotalErrors++;
            }
            // Raised outside the lock, on the request thread; handlers must marshal to the UI
            // themselves.
            Changed?.Invoke();
        }

        /// <summary>Newest first.</summary>
        public static List<ApiLogEntry> Recent(int limit = 100, bool errorsOnly = false)
        {
            lock (Gate)
            {
                IEnumerable<ApiLogEntry> q = Entries;
                if (errorsOnly) q = q.Where(e => e.is_error);
                // ToList is taken under the lock, so callers get a snapshot that is safe to
                // enumerate while requests keep arriving.
                return q.Take(limit).ToList();
            }
        }

        public static ApiLogEntry Find(long id)
        {
            lock (Gate)
                return Entries.FirstOrDefault(e => e.id == id);
        }

        public static void Clear()
        {
            // Clearing does not reset TotalRequests/TotalErrors, so the status totals still count
            // cleared entries.
            lock (Gate) Entries.Clear();
            Changed?.Invoke();
        }

        /// <summary>Server summary for status bar window.</summary>
        public static object Status()
        {
            lock (Gate)
            {
                return new
                {
                    running = true,
                    started_at = StartedAt,
                    uptime_seconds = (long)(DateTime.Now - StartedAt).TotalSeconds,
                    total_requests = TotalRequests,
                    total_errors = TotalErrors,
                    stored = Entries.Count,
                    base_url = ApiServer.BaseUrl
                };
            }
        }
    }
}
