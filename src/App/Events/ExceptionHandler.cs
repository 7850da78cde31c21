/*
 * Handle accepts an exception and returns without acting on it.
 */
using System;

namespace App.Events {
  internal static class ExceptionHandler {
    public static void Handle(Exception exception) {
    }
  }
}
