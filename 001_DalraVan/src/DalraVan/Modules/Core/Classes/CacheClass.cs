/*
 * A string cache with per-entry expiry, guarded by a single lock so Get, Set and Cleanup can be
 * called from several threads. Expired entries remain readable until Cleanup removes them.
 */
using System;
using System.Collections.Generic;

namespace DalraVan.Modules.Core.Classes
{

	public class CacheClass
	{
		/// <summary>
		/// All three public methods lock this one object, so reads never see the dictionary while
		/// it is being changed.
		/// </summary>
		private readonly object _lock = new object();
		private readonly Dictionary<string, CacheItem> _cache = new Dictionary<string, CacheItem>();

		private class CacheItem
		{
			public string Value { get; set; }
			public DateTime ExpirationTime { get; set; }

			public bool IsExpired => DateTime.UtcNow >= ExpirationTime;
		}

		public string Get(string key)
		{
			lock (_lock)
			{
				if (_cache.TryGetValue(key, out var item))
				{
					return item.Value;
				}

				return null;
			}
		}

		public void Set(string key, string value, TimeSpan? expiration = null)
		{

			if (expiration == null)
			{
				// Without an expiration an entry lasts 9999 hours, about 416 days, which in
				// practice keeps it until it is overwritten.
				expiration = TimeSpan.FromHours(9999);
			}
			lock (_lock)
			{
				var item = new CacheItem
				{
					Value = value,
					ExpirationTime = DateTime.UtcNow.Add(expiration.Value)
				};

				// Setting an existing key replaces its value and restarts its expiry.
				_cache[key] = item;
			}
		}

		/// <summary>
		/// Keys are gathered first and removed afterwards, because removing from a Dictionary while
		/// enumerating it throws.
		/// </summary>
		public void Cleanup()
		{
			lock (_lock)
			{
				var now = DateTime.UtcNow;
				var expiredKeys = new List<string>();

				foreach (var kvp in _cache)
				{
					if (kvp.Value.ExpirationTime < now)
					{
						expiredKeys.Add(kvp.Key);
					}
				}

				foreach (var key in expiredKeys)
				{
					_cache.Remove(key);
				}
			}
		}
	}
}
