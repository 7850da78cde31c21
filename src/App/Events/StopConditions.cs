/*
 * IProgressReporter that ignores every call and never reports cancellation. It is shared through
 * one static instance.
 */
namespace App.Events {
  internal class StopConditions : IProgressReporter {
    private StopConditions() {
    }

    public void Start() {
    }

    public void SetCaption(string caption) {
    }

    public void SetPercent(float percent) {
    }

    public void Finish() {
    }

    public bool IsCancelled {
      get { return false; }
    }

    public void Cancel() {
    }

    public static readonly StopConditions Instance = new StopConditions();
  }
}
