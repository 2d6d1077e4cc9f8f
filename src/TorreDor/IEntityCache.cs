/*
 * Creation, destruction and type-filtered collection lookup of entities over a repository.
 */
using UnityEngine;
using Entitas;


namespace TorreDor
{
	public interface IEntityCache
	{
		Entity CreateEntity();
		void DestroyEntity(Entity item);
		EntityCollection GetCollection(params int[] typeIds);
		EntityRepository repo { get; }
	}
}
