/*
 * Common base for all game components, marking them as Entitas components.
 */
namespace TorreDor {

	public class Hex4Component : Entitas.IComponent {

	}

}
