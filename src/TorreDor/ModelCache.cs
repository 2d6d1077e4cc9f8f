/*
 * Shared store of objects keyed by type; objects are added one by one and later bound into a
 * context.
 */
using strange.extensions.context.api;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {
	/// <summary>
	/// contains cached objects between contexts. so be carefull when to add which object cuz it also happens that 
	/// objects are injected across contexts. which results in undefined behaviour.
	/// this class keeps module scoped conenctions
	/// that are not knonw to the contexts (because they are created in another dll than game dll or engine dll).
	/// </summary>
	partial class ModelCache {
		Dictionary<Type, object> cache = new Dictionary<Type, object>();
		public void Add(Type type, object obj) {
			cache.Add(type, obj);
		}

		// Bind the objects to the given context
		public void Bind(ContextView view) {
			foreach(KeyValuePair<Type, object> entry in cache) {
				// Each object is bound by value, so every context bound this way injects that same
				// instance for its type.
				view.context.injectionBinder.Bind(entry.Key).ToValue(entry.Value);
			}
		}
	}
}
