/*
 * IDispatcher that runs each callback straight away on the calling thread, shared through one
 * instance.
 */
using System.Windows.Forms;

namespace App.Events {
  internal class NullObjects : IDispatcher {
    private NullObjects() {
    }

    public void Dispatch(ActionCallback callback) {
      callback.Invoke();
    }

    public static readonly NullObjects Instance = new NullObjects();
  }
}
