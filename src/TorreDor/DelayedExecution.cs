/*
 * Runs an injected callback once frame updates add up to more than the injected delay in seconds.
 * Retain keeps the command alive until OnUpdate unsubscribes, calls back and releases it.
 */
using System;
using strange.extensions.command.impl;


namespace TorreDor { 
public class DelayedExecution : Command
{
	private float _secondsPassed;

	[Inject]
	public float delay { get; set; }

	[Inject]
	public Action callback { get; set; }
	
	[Inject]
	public ITickService tickService { get; set; }

	public override void Execute()
	{
		tickService.onFrameUpdate += OnUpdate;
		Retain();
	}

	protected void OnUpdate(float deltaTime)
	{
		_secondsPassed += deltaTime;
		if (_secondsPassed > delay)
		{
			tickService.onFrameUpdate -= OnUpdate;
			callback();
			Release();
		}
	}
}
}
