/*
 * Command that reads a LineSizeMode from its parameter object and hands it to the presenter as the
 * row height mode.
 */
namespace DataPlus.Engine.Actions.Direct
{
    using WelmeLio.Core.MVVM.Extensions;
    using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
    using Shared;
    using Shared.Model;

    public class CmdActionSetLineHeightMode : CmdActionBase
    {
        public override bool Execute(ActionContext context, object objParams)
        {
            if ( ! CanExecute( context, objParams ) )
            {
                return false;
            }

            // default(LineSizeMode) is the fallback value passed to GetParameter.
            LineSizeMode mode = objParams.GetParameter( default(LineSizeMode) );

            // The presenter's bool result is discarded, so Execute reports true even if the mode
            // was not applied.
            context.Presenter.SetRowHeightMode( mode );

            return true;
        }

        public static bool CanExecute(ActionContext context, object objParams)
        {
            return true;
        }
    }
}
