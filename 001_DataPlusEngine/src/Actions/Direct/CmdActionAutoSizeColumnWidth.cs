/*
 * Command that sizes every column to its content through the presenter and then redraws the whole
 * view; it ignores its parameters.
 */
namespace DataPlus.Engine.Actions.Direct
{
    using Shared;
    using Shared.Model;

    public class CmdActionAutoSizeColumnWidth : CmdActionBase
    {
        public override bool Execute(ActionContext context, object objParams)
        {
            if ( ! CanExecute( context, objParams ) )
            {
                return false;
            }

            context.Presenter.AutoSizeColumns( true );
            context.Presenter.RedrawAll();

            return true;
        }

        public static bool CanExecute(ActionContext context, object objParams)
        {
            // Always allowed, so Execute never returns false.
            return true;
        }
    }
}
