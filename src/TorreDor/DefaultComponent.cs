/*
 * Exposes a single shared DefaultComponent instance, created once with the class.
 */
using Entitas;

namespace TorreDor {
	public class DefaultComponent: IComponent {
		private static readonly IComponent _instance = new DefaultComponent();

		public static IComponent instance { 
			get {
				return _instance;
			} 
		}
	}

}
