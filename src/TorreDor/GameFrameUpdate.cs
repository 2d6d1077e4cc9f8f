// ReSharper disable once CheckNamespace
namespace TorreDor
{
	public class GameFrameUpdate : IGameFrameUpdate
	{
		public IGamePhases phases { get; set; }

		public ICommandQueue commandQueue { get; set; }

		/// <summary>
		/// Executes queued commands until HasNext reports none, then calls phases.Update once for
		/// the frame.
		/// </summary>
		public void OnGameFrameUpdate(float deltaTime)
		{
			while (commandQueue.HasNext())
			{
				commandQueue.ExecuteNext();
			}

			phases.Update();
		}
	}
}
