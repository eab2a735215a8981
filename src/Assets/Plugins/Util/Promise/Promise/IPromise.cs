using System;

namespace DALRARA.SwitchBlade.Util.Promise
{
	public interface IPromise
	{
		object DebugObject { get; set; }
		Exception Error { get; }

		IPromise Done(Action callback);
		IPromise Fail(Action<Exception> callback);
		IPromise Always(Action callback);
		IPromise Then(IPromise nextPromise);

		bool IsResolved();
		bool IsPending();
		bool IsRejected();
	}

	public interface IPromise<TResult> : IPromise
	{
		TResult Result { get; }

		IPromise<TResult> Done(Action<TResult> callback);
		new IPromise<TResult> Fail(Action<Exception> callback);
		new IPromise<TResult> Always(Action callback);
	}
}
