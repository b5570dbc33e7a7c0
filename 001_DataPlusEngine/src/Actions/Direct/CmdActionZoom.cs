/*
 * Command that zooms the grid by moving the font size one point up or down, or back to the
 * presenter's base size, and then resizes all columns to fit. Execute checks CanExecute first, and
 * CanExecute keeps the zoom inside a window around the base size, so a step outside that window
 * returns false and changes nothing.
 */
namespace DataPlus.Engine.Actions.Direct
{
    using WelmeLio.Core.MVVM.Extensions;
    using Shared;
    using Shared.Model;
    using Constant;

    public class CmdActionZoom : CmdActionBase
    {
        public override bool Execute(ActionContext context, object objParams)
        {
            if (!CanExecute(context, objParams))
            {
                return false;
            }

            // Reset is the fallback here and in CanExecute, so both read the same direction from
            // the same parameter.
            ZoomDirection zoom = objParams.GetParameter(ZoomDirection.Reset);

            // Starting from the base size means an enum value outside the cases also resets the
            // zoom.
            double newSize= context.Presenter.GetBaseFontSizePoints();
            switch (zoom)
            {
                case ZoomDirection.In:
                    newSize = context.Presenter.GetFontSizePoints() + 1;
                    break;

                case ZoomDirection.Out:
                    newSize = context.Presenter.GetFontSizePoints() - 1;
                    break;

                case ZoomDirection.Reset:
                    newSize = context.Presenter.GetBaseFontSizePoints();
                    break;
            }

            context.Presenter.SetFontSizePoints( newSize );
            context.Presenter.AutoSizeColumns( true );

            return true;
        }

        public static bool CanExecute(ActionContext context, object objParams)
        {
            ZoomDirection zoom = objParams.GetParameter(ZoomDirection.Reset);

            double defSize= context.Presenter.GetBaseFontSizePoints();

            switch (zoom)
            {
                case ZoomDirection.In:
                    // Example: with a base of 10 points, zoom in is allowed while the size is
                    // below 20, so the largest size reached is 20.
                    return context.Presenter.GetFontSizePoints() < (defSize + 10);

                case ZoomDirection.Out:
                    // With a base of 10, zoom out is allowed while the size is above 4, so the
                    // smallest size reached is 4.
                    return context.Presenter.GetFontSizePoints() > (defSize - 6);

                case ZoomDirection.Reset:
                    return context.Presenter.GetFontSizePoints() != defSize;
            }

            // Values outside the enum are allowed, and Execute treats them as a reset.
            return true;
        }
    }
}
