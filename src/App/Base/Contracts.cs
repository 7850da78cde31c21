using Common.Dialogs;

namespace App.Base
{
    /// <summary>
    /// A readable grid of pixels.
    /// </summary>
    internal interface IColorGrid
    {
        int Width { get; }

        int Height { get; }

        Pixel GetColor(int x, int y);
    }

    /// <summary>
    /// A grid of pixels that can also be written.
    /// </summary>
    internal interface IMutableColorGrid : IColorGrid
    {
        void SetColor(int x, int y, Pixel color);
    }

    /// <summary>
    /// A resampling kernel: its support radius (Scale) and its value at a distance (Apply).
    /// </summary>
    internal interface IScaleFunction
    {
        double Scale { get; }

        double Apply(double x);
    }

    /// <summary>
    /// Something that can be told to refresh (or, for a command, to run).
    /// </summary>
    internal interface IRefreshable
    {
        void Refresh();
    }

    /// <summary>
    /// Creates the view of a presenter.
    /// </summary>
    internal delegate IPresenter PresenterCreator(object presenter);

    /// <summary>
    /// Converts a bound value on its way between a presenter and a control.
    /// </summary>
    internal delegate object ValueTransform(object value);

    /// <summary>
    /// A pair of conversions for a binding: presenter to control (Forward) and back (Backward);
    /// either may be null, which passes the value through unchanged.
    /// </summary>
    internal class ValueBinding
    {
        public ValueBinding(ValueTransform forward, ValueTransform backward)
        {
            Forward = forward;
            Backward = backward;
        }

        public ValueTransform Forward { get; private set; }

        public ValueTransform Backward { get; private set; }
    }
}
