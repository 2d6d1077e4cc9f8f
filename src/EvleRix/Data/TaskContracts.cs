/*
 * Defines a task agent that is started with a task and polled through Update. It reports through
 * success and fail callbacks that receive the agent itself, so one handler can serve many agents.
 */
using System;

namespace EvleRix.Data
{
	public interface ITask
	{
		bool IsDone { get; }
	}

	public interface ITaskAgent<T> where T : ITask
	{
		T Task { get; }

		Action<ITaskAgent<T>> SuccessCallBack { get; }

		Action<ITaskAgent<T>> FailCallBack { get; }

		void Start(T task);

		void Update();

		void Dispose();

		void Reset();

		void Init();
	}

	public enum WebRequestStatus
	{
		Start = 0,
		Retry = 1,
		Finish = 2
	}

	public enum WebResponseCode
	{
		Success = 200,
		AppUnregister = 201,
		VersionTooLow = 202,
		NeedJsonFormat = 203,
		ParameterWrong = 204,
		TimestampExpire = 205,
		LogReportFailed = 300
	}
}
