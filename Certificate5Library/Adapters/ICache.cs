/*
 * Cache abstraction shaped like System.Web.Caching.Cache: a keyed indexer, Add with dependency,
 * expirations, priority and removal callback, plus Insert and Remove.
 */
namespace Talrabex.Library.Adapters {
	using System;
	using System.Web;
	using System.Web.Caching;

	public interface ICache {
		object this[string cachedObjectId] { get; set;}

		object Add(string key,
			object value,
			CacheDependency dependencies,
			DateTime absoluteExpiration,
			TimeSpan slidingExpiration,
			CacheItemPriority priority,
			CacheItemRemovedCallback onRemoveCallback);

		void Insert(string key, object value);
		object Remove(string key);

	}
}
