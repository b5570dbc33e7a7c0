/*
 * Carries the presenter that command actions operate on; the presenter is fixed when the context
 * is built.
 */
namespace DataPlus.Engine.Actions.Shared.Model
{
    using Actions.Interface;

    public class ActionContext
    {
        private readonly IPresenter _presenter;

        public ActionContext( IPresenter presenter )
        {
            _presenter = presenter;
        }

        public IPresenter Presenter => _presenter;
    }
}
