/*
 * Carries one App.Clock.Square value as the payload of a presenter event.
 */
using System;

namespace App.Theming
{
    class PresenterEventArgs : EventArgs
    {
        public readonly App.Clock.Square Payload;

        public PresenterEventArgs(App.Clock.Square square)
        { this.Payload = square; }
    }
}
