namespace App.Events {
  /// <summary>
  /// Called once when an asynchronous operation (a timer, an animation) has finished.
  /// </summary>
  internal delegate void CompletionCallback();

  /// <summary>
  /// A piece of work handed to a dispatcher.
  /// </summary>
  internal delegate void ActionCallback();

  /// <summary>
  /// Creates an instance on demand.
  /// </summary>
  internal delegate T Factory<T>();

  /// <summary>
  /// Runs callbacks on the thread that owns the user interface.
  /// </summary>
  internal interface IDispatcher {
    void Dispatch(ActionCallback callback);
  }

  /// <summary>
  /// Reports the progress of a long operation and tells whether it was cancelled.
  /// </summary>
  internal interface IProgressReporter {
    void Start();
    void SetCaption(string caption);
    void SetPercent(float percent);
    void Finish();
    bool IsCancelled { get; }
    void Cancel();
  }

  /// <summary>
  /// Resolves services by type from registered factories.
  /// </summary>
  internal interface IServiceLocator {
    void Register<T>(Factory<T> factory);
    T Resolve<T>();
  }
}
